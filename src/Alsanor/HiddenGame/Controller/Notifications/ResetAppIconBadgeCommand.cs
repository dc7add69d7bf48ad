/*
 * Command that calls NotificationHelper's badge-reset and local-notification clearing method; it
 * injects nothing.
 */
using strange.extensions.command.impl;

namespace Alsanor.HiddenGame.Controller.Notifications
{
    
    public class ResetAppIconBadgeCommand : Command
    {
        public override void Execute()
        {
            NotificationHelper.ResetAppIconBadgeAndClearLocalNotifications();
        }
    }
}
