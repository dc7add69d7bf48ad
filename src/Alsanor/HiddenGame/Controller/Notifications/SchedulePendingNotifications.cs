/*
 * Command that forwards to NotificationHelper.SchedulePendingNotifications; it injects nothing.
 */
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Notifications
{
    public class SchedulePendingNotifications : Command
    {
        public override void Execute()
        {
            NotificationHelper.SchedulePendingNotifications();
        }
    }
}
