/*
 * Schedules an "energy full" notification for the moment the player's energy would reach its
 * maximum. It skips when energy is already 40 or more, or when the computed wait is under 30
 * seconds.
 */
using Alsanor.HiddenGame.Model.Localization;
using Alsanor.HiddenGame.Model.Player;
using Alsanor.HiddenGame.Model.Player.Progress;
using strange.extensions.command.impl;
using Alsanor.Threadsafe;

namespace Alsanor.HiddenGame.Controller.Notifications
{
    public class ScheduleEnergyFullNotificationCommand : Command
    {
        private const string Title = "notification.energyfull.title";
        private const string Body = "notification.energyfull.body";
        private const int IGNORE_IF_ENERGY_ABOVE = 40;
        private const int IGNORE_IF_TIME_BELOW = 30;

        [Inject]
        public Player Player { get; set; }

        [Inject]
        public GameSettings GameSettings { get; set; }

        private int MissingEnergy
        {
            get
            {
                return Player.MaxEnergy - Player.Energy;
            }
        }

        public override void Execute()
        {
            // Energy of exactly 40 also returns here, because the test is >=.
            if (Player.Energy >= IGNORE_IF_ENERGY_ABOVE) // Dont notify when Energy is already high
            {
                return;
            }

            int secondsUntilEnergyFull = GetSecondsUntilEnergyFull();

            // A short wait is not worth a notification; this also catches zero or negative
            // results.
            if (secondsUntilEnergyFull < IGNORE_IF_TIME_BELOW) // Dont notify when time until full is low
            {
                return;
            }

            NotificationHelper.ScheduleNotification(
                NotificationID.ENERGY_FULL,
                Localization.GetText(Title),
                Localization.GetText(Body),
                secondsUntilEnergyFull
            );
        }

        private int GetSecondsUntilEnergyFull()
        {
            // Each missing unit costs the per-unit recharge time. With a per-unit time of 300 s
            // and 4 missing units, this gives 1200.
            int rechargeDuration = Constants.GameConstants.RECHARGE_ENERGY_TIME_IN_SECONDS * MissingEnergy;
            // Seconds elapsed since the player's NextEnergyRechargeDate, on the epoch clock from
            // Time.EpochTime.
            int timePassed = Time.EpochTime() - Player.NextEnergyRechargeDate;
            // Continuing the example, 100 s elapsed gives 1200 - 100 = 1100 s.
            return (rechargeDuration - timePassed);
        }
    }
}
