/*
 * Notification fixed to the RetrieveCommands type, with no extra data.
 */
using UiPath.Core.Enums;

namespace UiPath.Core.Model.Notifications
{
    public class RetrieveCommandsNotification : BaseNotification
    {
        public RetrieveCommandsNotification() : base(NotificationType.RetrieveCommands)
        {
            
        }
    }
}
