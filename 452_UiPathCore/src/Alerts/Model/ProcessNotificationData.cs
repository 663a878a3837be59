/*
 * Notification payload naming a robot and a process. Its title comes from the Alert_Process
 * resource, it has no entity identifier, and its message generation does nothing.
 */
using Abp.Domain.Entities;
using Abp.Notifications;
using Newtonsoft.Json;
using UiPath.Core.Resources;

namespace UiPath.Core.Alerts.Model
{
    public class ProcessNotificationData : NotificationWithMessageData
    {
        /// <summary>
        /// Severity is excluded from JSON, so after deserialization GetSeverity returns the enum's
        /// default value unless Severity is set again.
        /// </summary>
        [JsonIgnore]
        public NotificationSeverity Severity { get; set; }

        public string RobotName { get; set; }
        public string ProcessName { get; set; }

        public override void CreateMessage()
        {
        }

        public override EntityIdentifier GetEntityIdentifier()
        {
            return null;
        }

        public override NotificationSeverity GetSeverity()
        {
            return Severity;
        }

        public override string GetTitle()
        {
            return Messages.Alert_Process;
        }
    }
}
