// Stand-in for the module-zero library of the application framework (not served here): the
// notification store over the repositories of the published notifications, the tenants' and users'
// notifications and the subscriptions. Written are the members that the framework's publisher and
// distributer and the orchestrator's alert subscriptions call; the others stay the framework's null
// store's (nothing is stored or found), as nothing here calls them.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Abp.Dependency;
using Abp.Domain.Repositories;
using Abp.Domain.Uow;

namespace Abp.Notifications
{
    public class NotificationStore : NullNotificationStore, INotificationStore, ITransientDependency
    {
        private readonly IRepository<NotificationInfo, Guid> _notificationRepository;
        private readonly IRepository<TenantNotificationInfo, Guid> _tenantNotificationRepository;
        private readonly IRepository<UserNotificationInfo, Guid> _userNotificationRepository;
        private readonly IRepository<NotificationSubscriptionInfo, Guid> _subscriptionRepository;
        private readonly IUnitOfWorkManager _unitOfWorkManager;

        public NotificationStore(
            IRepository<NotificationInfo, Guid> notificationRepository,
            IRepository<TenantNotificationInfo, Guid> tenantNotificationRepository,
            IRepository<UserNotificationInfo, Guid> userNotificationRepository,
            IRepository<NotificationSubscriptionInfo, Guid> subscriptionRepository,
            IUnitOfWorkManager unitOfWorkManager)
        {
            _notificationRepository = notificationRepository;
            _tenantNotificationRepository = tenantNotificationRepository;
            _userNotificationRepository = userNotificationRepository;
            _subscriptionRepository = subscriptionRepository;
            _unitOfWorkManager = unitOfWorkManager;
        }

        public new Task InsertSubscriptionAsync(NotificationSubscriptionInfo subscription) => _subscriptionRepository.InsertAsync(subscription);

        public new Task InsertNotificationAsync(NotificationInfo notification) => _notificationRepository.InsertAsync(notification);

        public new Task<NotificationInfo> GetNotificationOrNullAsync(Guid notificationId) => _notificationRepository.FirstOrDefaultAsync(notificationId);

        public new Task InsertTenantNotificationAsync(TenantNotificationInfo tenantNotificationInfo) => _tenantNotificationRepository.InsertAsync(tenantNotificationInfo);

        public new Task InsertUserNotificationAsync(UserNotificationInfo userNotification) => _userNotificationRepository.InsertAsync(userNotification);

        public new Task DeleteNotificationAsync(NotificationInfo notification) => _notificationRepository.DeleteAsync(notification);

        /// <summary>
        /// The subscriptions to the notification that the current tenant filter lets through.
        /// </summary>
        public new Task<List<NotificationSubscriptionInfo>> GetSubscriptionsAsync(string notificationName, string entityTypeName = null, string entityId = null, string targetNotifiers = null)
            => _subscriptionRepository.GetAllListAsync(Subscribed(notificationName, entityTypeName, entityId));

        /// <summary>
        /// The subscriptions to the notification of each of the tenants (null: the host).
        /// </summary>
        public new async Task<List<NotificationSubscriptionInfo>> GetSubscriptionsAsync(int?[] tenantIds, string notificationName, string entityTypeName, string entityId, string targetNotifiers = null)
        {
            var subscriptions = new List<NotificationSubscriptionInfo>();
            foreach (var tenantId in tenantIds)
            {
                using (_unitOfWorkManager.Current.SetTenantId(tenantId))
                {
                    subscriptions.AddRange(await _subscriptionRepository.GetAllListAsync(Subscribed(notificationName, entityTypeName, entityId)));
                }
            }

            return subscriptions;
        }

        /// <summary>
        /// A subscription to the name alone takes the notifications about every entity; one to an
        /// entity, those about that entity.
        /// </summary>
        private static Expression<Func<NotificationSubscriptionInfo, bool>> Subscribed(string notificationName, string entityTypeName, string entityId)
            => s => s.NotificationName == notificationName
                && (s.EntityTypeName == null || (s.EntityTypeName == entityTypeName && s.EntityId == entityId));
    }
}
