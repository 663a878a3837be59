/*
 * Notification fixed to the RetrieveConfiguration type, carrying no further data.
 */
using UiPath.Core.Enums;

namespace UiPath.Core.Model.Notifications
{
    public class RetrieveConfigurationNotification : BaseNotification
    {
        public RetrieveConfigurationNotification() : base(NotificationType.RetrieveConfiguration)
        {
            
        }
    }
}
