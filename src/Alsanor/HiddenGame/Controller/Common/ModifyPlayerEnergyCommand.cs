/*
 * Changes the player's energy by Amount, keeps the recharge timer aligned, and saves the player.
 * The timer logic reads FullEnergy before Energy is updated, so it sees the state from before this
 * change. A zero amount returns at once without saving.
 */
using System;
using strange.extensions.command.impl;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service;

namespace Alsanor.HiddenGame.Controller.Common
{
    public class ModifyPlayerEnergyCommand : Command
    {
        private const int ENERGY_RECHARGE_TIME = 120;

        [Inject]
        public int Amount { get; set; }
        [Inject]
        public Player Player { get; set; }
        [Inject]
        public SaveCurrentPlayerSignal SaveCurrentPlayerSignal { get; set; }
        [Inject]
        public ITimeService TimeService { get; set; }
        [Inject]
        public InitCheckEnergyRechargeSignal InitCheckEnergyRechargeSignal { get; set; }

        public override void Execute()
        {
            if(Amount == 0)
            {
                return;
            }
            
            int newEnergyValue = Player.Energy + Amount;
            
            int realtimeUTCSeconds = Threadsafe.Time.EpochTime(TimeService.CurrentTime);

            // This runs only if the result stays below max. If energy was full, the first recharge
            // is due 120 seconds from now. If a due date has already passed, it is moved to the
            // next 120-second step on the same cycle. A future due date is left unchanged.
            if (newEnergyValue < Player.MaxEnergy)
            {
                // Remove any full energy timings, add energy recharge
                if (Player.FullEnergy)
                {
                    Player.NextEnergyRechargeDate = realtimeUTCSeconds + ENERGY_RECHARGE_TIME;
                }
                else if (Player.NextEnergyRechargeDate <= realtimeUTCSeconds)
                {
                    // For example, with a due date of 1000 and now at 1250: 250 % 120 = 10, so the
                    // new due date is 1250 - 10 + 120 = 1360.
                    int passedTime = (realtimeUTCSeconds - Player.NextEnergyRechargeDate) % ENERGY_RECHARGE_TIME;
                    Player.NextEnergyRechargeDate = realtimeUTCSeconds - passedTime + ENERGY_RECHARGE_TIME;
                }
                // This restarts the per-frame recharge check, whose listener is removed once
                // energy is full.
                InitCheckEnergyRechargeSignal.Dispatch();
            }

            // Set Max energy modification date to now
            Player.MaxEnergyModDate = Math.Max(Player.MaxEnergyModDate, realtimeUTCSeconds);

            // The new value is not clamped to MaxEnergy here.
            Player.Energy = newEnergyValue;
            AlsanorDebug.LogWarning("save player");
            SaveCurrentPlayerSignal.Dispatch();
        }
    }
}
