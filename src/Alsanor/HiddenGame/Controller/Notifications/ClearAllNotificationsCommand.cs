/*
 * Command that cancels every notification id through NotificationHelper.
 */
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Notifications
{
    public class ClearAllNotificationsCommand : Command
    {
        public override void Execute()
        {
            NotificationHelper.CancelAllNotifications();
        }
    }
}
