using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp;
using Abp.Notifications;
using UiPath.Orchestrator.Core.Alerts;

namespace UiPath.Orchestrator.Core.Services.Alerts
{
    /// <summary>
    /// Users' subscriptions to the alerts.
    /// </summary>
    public class AlertSubscriptionsManager : DomainServiceBase
    {
        private readonly INotificationStore _notificationStore;

        public AlertSubscriptionsManager(INotificationStore notificationStore)
        {
            _notificationStore = notificationStore;
        }

        /// <summary>
        /// A subscription of the user to every alert that users can subscribe to.
        /// </summary>
        public static IEnumerable<NotificationSubscriptionInfo> GetAllNotificationSubscriptions(long userId, int tenantId)
        {
            return NotificationNames.AllSubscribable
                .Select(name => new NotificationSubscriptionInfo(SequentialGuidGenerator.Instance.Create(), tenantId, userId, name))
                .ToList();
        }

        public async Task CreateAsync(IEnumerable<NotificationSubscriptionInfo> subscriptions)
        {
            foreach (var subscription in subscriptions)
            {
                await _notificationStore.InsertSubscriptionAsync(subscription);
            }
        }
    }
}
