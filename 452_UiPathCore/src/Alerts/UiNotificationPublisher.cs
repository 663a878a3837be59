/*
 * Publishes a notification by storing one NotificationInfo record per call. PublishAsync validates
 * its arguments and builds the record with serialized entity, user, tenant and data fields. It
 * then inserts the record through the store and saves the current unit of work. Only calls that
 * name at least one user produce a record.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Abp;
using Abp.Collections.Extensions;
using Abp.Domain.Entities;
using Abp.Domain.Uow;
using Abp.Extensions;
using Abp.Json;
using Abp.Notifications;
using Abp.Runtime.Session;
using UiPath.Core.Resources;
using UiPath.Core.Services;

namespace UiPath.Core.Alerts
{
    public class UiNotificationPublisher : DomainServiceBase, INotificationPublisher
    {
        private readonly INotificationStore _store;
        private readonly IGuidGenerator _guidGenerator;
        
        public IAbpSession AbpSession { get; set; }

        public UiNotificationPublisher(INotificationStore store, IGuidGenerator guidGenerator)
        {
            _store = store;
            _guidGenerator = guidGenerator;

            // Uses the null session until another session is assigned through the property.
            AbpSession = NullAbpSession.Instance;
        }
        
        [UnitOfWork]
        public virtual async Task PublishAsync(
            string notificationName,
            NotificationData data = null,
            EntityIdentifier entityIdentifier = null,
            NotificationSeverity severity = NotificationSeverity.Info,
            UserIdentifier[] userIds = null,
            UserIdentifier[] excludedUserIds = null,
            int?[] tenantIds = null)
        {
            if (notificationName.IsNullOrEmpty())
            {
                throw new ArgumentException(ErrorMessages.EmptyNofiticationName, nameof(notificationName));
            }

            if (!tenantIds.IsNullOrEmpty() && !userIds.IsNullOrEmpty())
            {
                throw new ArgumentException(ErrorMessages.AlertsBothTenantIdAndUserIdsAreSet, nameof(tenantIds));
            }

            // Calls without users, including tenant-only calls, return without storing anything.
            // Calls with both users and tenants throw above. So a stored record never carries
            // tenant ids beyond an empty list.
            if (userIds.IsNullOrEmpty())
            {
                return;
            }

            // Lists are stored as comma-joined strings; for example, two users become their
            // identifier strings separated by a comma. DataTypeName keeps the assembly-qualified
            // type, so a reader such as ErrorEmailItem can later deserialize Data with
            // Type.GetType.
            var notification = new NotificationInfo
            {
                Id = _guidGenerator.Create(),
                NotificationName = notificationName,
                EntityTypeName = entityIdentifier?.Type.FullName,
                EntityTypeAssemblyQualifiedName = entityIdentifier?.Type.AssemblyQualifiedName,
                EntityId = entityIdentifier?.Id.ToJsonString(),
                Severity = severity,
                UserIds = userIds?.Select(uid => uid.ToUserIdentifierString()).JoinAsString(","),
                ExcludedUserIds = excludedUserIds?.Select(uid => uid.ToUserIdentifierString()).JoinAsString(","),
                TenantIds = tenantIds?.JoinAsString(","),
                Data = data?.ToJsonString(),
                DataTypeName = data?.GetType().AssemblyQualifiedName
            };

            await _store.InsertNotificationAsync(notification);
            // Saves explicitly so the insert is flushed within this unit of work before the method
            // returns.
            await CurrentUnitOfWork.SaveChangesAsync();
        }
    }
}
