using Abp.Domain.Entities;
using Abp.Notifications;

namespace UiPath.Orchestrator.Core.Alerts.Model
{
    /// <summary>
    /// Base of the alerts' data: the alert's title (also the name it is published under), its
    /// severity, the entity it concerns and the permission a user needs to receive it.
    /// </summary>
    public abstract class NotificationWithMessageData : NotificationData
    {
        public abstract EntityIdentifier GetEntityIdentifier();

        public abstract string GetPermission();

        public abstract NotificationSeverity GetSeverity();

        public abstract string GetTitle();
    }
}
