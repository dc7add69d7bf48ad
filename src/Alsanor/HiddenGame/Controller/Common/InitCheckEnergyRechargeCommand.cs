/*
 * Grants energy recharges on a per-frame tick while the player's energy is below its maximum.
 * Execute subscribes CheckEnergyRecharge to the tick service. Each frame, the check waits for a
 * valid server time, then turns the time elapsed since NextEnergyRechargeDate into a number of
 * recharges. That energy is handed to ModifyPlayerEnergySignal, and the listener is removed once
 * energy is full.
 */
using strange.extensions.command.impl;
using UnityEngine;
using Alsanor.HiddenGame.Model.Player.Progress;
using Alsanor.HiddenGame.Service;

namespace Alsanor.HiddenGame.Controller.Common
{
    public class InitCheckEnergyRechargeCommand : Command
    {
        private const int TIMEOUT_WAITING_FOR_VALID_TIME = 5;
        private const int ENERGY_RECHARGE_COUNT = 1;
        private const int ENERGY_RECHARGE_TIME = 120;

        [Inject]
        public Player Player { get; set; }
        [Inject]
        public ModifyPlayerEnergySignal ModifyPlayerEnergySignal { get; set; }
        [Inject]
        public ITimeService TimeService { get; set; }
        [Inject]
        public ITickService TickService { get; set; }

        public override void Execute()
        {
            TickService.FrameUpdateSignal.AddListener(CheckEnergyRecharge);
        }

        private void CheckEnergyRecharge(float deltaTime)
        {
            // For the first 5 seconds of the session, a time that is not yet valid is waited for.
            // After that the check goes ahead with whatever CurrentTime returns.
            if (!TimeService.IsValid && TimeService.SecondsSinceSessionStart < TIMEOUT_WAITING_FOR_VALID_TIME)
            {
                AlsanorDebug.Trace("No valid server time, waiting for getting server time till timeout is over", TIMEOUT_WAITING_FOR_VALID_TIME - TimeService.SecondsSinceSessionStart);
                return;
            }

            if (!Player.FullEnergy)
            {
                int currentTime = Threadsafe.Time.EpochTime(TimeService.CurrentTime);
                if (Player.NextEnergyRechargeDate < currentTime)
                {
                    int rechargeTimes = CalculateAvailableEnergyRechargeTimes(currentTime);
                    
                    if (rechargeTimes > 0)
                    {
                        int energyValue = rechargeTimes * ENERGY_RECHARGE_COUNT;
                        // Caps the grant at the room left below MaxEnergy; if no room is left,
                        // nothing is dispatched.
                        int realEnergyToAdd = Mathf.Min(energyValue, Player.MaxEnergy - Player.Energy);
                        if (realEnergyToAdd > 0)
                        {
                            // ModifyPlayerEnergyCommand moves NextEnergyRechargeDate forward while
                            // energy stays below max, so the next frame does not grant the same
                            // recharges again.
                            ModifyPlayerEnergySignal.Dispatch(realEnergyToAdd);
                        }
                    }
                }
            }
            else
            {
                TickService.FrameUpdateSignal.RemoveListener(CheckEnergyRecharge);
            }
        }

        private int CalculateAvailableEnergyRechargeTimes(int currentTime)
        {
            int dateDifference = currentTime - Player.NextEnergyRechargeDate;
            // One recharge is due at NextEnergyRechargeDate and one more every 120 seconds after
            // it. For example, a date of 1000 and a current time of 1250 give a difference of 250
            // and 1 + 250 / 120 = 3 recharges.
            return 1 + (dateDifference / ENERGY_RECHARGE_TIME);
        }
    }
}
