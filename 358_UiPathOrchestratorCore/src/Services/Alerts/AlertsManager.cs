using System.Threading.Tasks;
using Abp.Notifications;
using UiPath.Orchestrator.Core.Alerts.Model;

namespace UiPath.Orchestrator.Core.Services.Alerts
{
    /// <summary>
    /// Publishes alerts to the subscribers of a tenant; the folder the alert concerns travels in its
    /// data as "OrganizationUnitId".
    /// </summary>
    public class AlertsManager : DomainServiceBase
    {
        private readonly INotificationPublisher _notificationPublisher;

        public AlertsManager(INotificationPublisher notificationPublisher)
        {
            _notificationPublisher = notificationPublisher;
        }

        public virtual async Task PublishAsync(NotificationWithMessageData alert, int tenantId, long? organizationUnitId)
        {
            alert["OrganizationUnitId"] = organizationUnitId;
            await _notificationPublisher.PublishAsync(
                alert.GetTitle(),
                alert,
                alert.GetEntityIdentifier(),
                alert.GetSeverity(),
                tenantIds: new int?[] { tenantId });
        }
    }
}
