/*
 * Notification identifiers with explicit values 0 to 10. Reordering members keeps their numbers,
 * and NONE is the enum's default.
 */
namespace Alsanor.HiddenGame.Controller.Notifications {
    public enum NotificationID {
        NONE = 0,
        ENERGY_FULL = 1,
        NEXT_EPISODE = 2,
        TIMER_TASK = 3,
        RETENTIION_1 = 4,
        RETENTIION_2 = 5,
        RETENTIION_3 = 6,
        RETENTIION_4 = 7,
        RETENTIION_5 = 8,
        RETENTIION_6 = 9,
        DAILY_REWARD = 10
    }
}
