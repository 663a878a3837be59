/*
 * Notification payload for a warning that needs the Analytics.Edit permission, is tied to no
 * entity, and uses a title key reporting a Sisense custom table count over threshold.
 */
using System.Net.Mail;
using Abp.Domain.Entities;
using Abp.Notifications;
using UiPath.Orchestrator.Core.Alerts;

namespace UiPath.Orchestrator.Core.Alerts.Model
{
    public class InsightsSisenseCustomTableCountNotificationData : NotificationWithMessageData
    {
        public override EntityIdentifier GetEntityIdentifier() => null;

        public override string GetPermission() => "Analytics.Edit";

        public override NotificationSeverity GetSeverity() => NotificationSeverity.Warn;

        public override string GetTitle() => "Insights.SisenseCustomTableCountOverThreshold";
    }
}
