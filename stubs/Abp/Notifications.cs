// Stand-in for the application framework's notification system (not served for .NET Framework):
// definitions, the stored notification rows and the store, publisher, distributer and real-time
// notifier contracts that the program implements.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Newtonsoft.Json;
using Abp.Application.Services.Dto;

namespace Abp.Domain.Entities
{
    [Serializable]
    public class EntityIdentifier
    {
        private EntityIdentifier() { }

        public EntityIdentifier(Type type, object id)
        {
            Type = type ?? throw new ArgumentNullException(nameof(type));
            Id = id ?? throw new ArgumentNullException(nameof(id));
        }

        public Type Type { get; private set; }
        public object Id { get; private set; }
    }
}

namespace Abp.Notifications
{
    public enum NotificationSeverity : byte
    {
        Info = 0,
        Success = 1,
        Warn = 2,
        Error = 3,
        Fatal = 4
    }

    public enum UserNotificationState
    {
        Unread = 0,
        Read = 1
    }

    [Serializable]
    public class NotificationData
    {
        private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

        [JsonIgnore]
        public virtual string Type => GetType().FullName;

        public object this[string key]
        {
            get => _properties.TryGetValue(key, out var value) ? value : null;
            set => _properties[key] = value;
        }

        public Dictionary<string, object> Properties => _properties;

        public override string ToString() => JsonConvert.SerializeObject(this);
    }

    public class NotificationDefinition
    {
        public NotificationDefinition(string name, Type entityType = null)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            EntityType = entityType;
        }

        public string Name { get; }
        public Type EntityType { get; }
    }

    public interface INotificationDefinitionManager
    {
        void Add(NotificationDefinition notificationDefinition);
        NotificationDefinition GetOrNull(string name);
        IReadOnlyList<NotificationDefinition> GetAll();
    }

    public interface INotificationDefinitionContext
    {
        INotificationDefinitionManager Manager { get; }
    }

    public abstract class NotificationProvider : Dependency.ITransientDependency
    {
        public abstract void SetNotifications(INotificationDefinitionContext context);
    }

    /// <summary>
    /// Collects the notification definitions that the providers give.
    /// </summary>
    public class NotificationDefinitionManager : INotificationDefinitionManager, INotificationDefinitionContext
    {
        private readonly Dictionary<string, NotificationDefinition> _definitions = new Dictionary<string, NotificationDefinition>();

        public NotificationDefinitionManager(IEnumerable<NotificationProvider> providers)
        {
            foreach (var provider in providers)
                provider.SetNotifications(this);
        }

        public INotificationDefinitionManager Manager => this;

        public void Add(NotificationDefinition notificationDefinition)
        {
            if (_definitions.ContainsKey(notificationDefinition.Name))
                throw new AbpException("There is already a notification definition with given name: " + notificationDefinition.Name);
            _definitions[notificationDefinition.Name] = notificationDefinition;
        }

        public NotificationDefinition GetOrNull(string name) => _definitions.TryGetValue(name, out var d) ? d : null;

        public IReadOnlyList<NotificationDefinition> GetAll() => _definitions.Values.ToList();
    }

    [Serializable]
    public class NotificationInfo : CreationAuditedEntity<Guid>
    {
        public virtual string NotificationName { get; set; }
        public virtual string Data { get; set; }
        public virtual string DataTypeName { get; set; }
        public virtual string EntityTypeName { get; set; }
        public virtual string EntityTypeAssemblyQualifiedName { get; set; }
        public virtual string EntityId { get; set; }
        public virtual NotificationSeverity Severity { get; set; }
        public virtual string UserIds { get; set; }
        public virtual string ExcludedUserIds { get; set; }
        public virtual string TenantIds { get; set; }
    }

    [Serializable]
    public class TenantNotification : EntityDto<Guid>
    {
        public int? TenantId { get; set; }
        public string NotificationName { get; set; }
        public NotificationData Data { get; set; }
        public Type EntityType { get; set; }
        public string EntityTypeName { get; set; }
        public object EntityId { get; set; }
        public NotificationSeverity Severity { get; set; }
        public DateTime CreationTime { get; set; }
    }

    [Serializable]
    public class TenantNotificationInfo : CreationAuditedEntity<Guid>, IMayHaveTenant
    {
        public TenantNotificationInfo() { }

        public TenantNotificationInfo(int? tenantId, NotificationInfo notification)
        {
            TenantId = tenantId;
            NotificationName = notification.NotificationName;
            Data = notification.Data;
            DataTypeName = notification.DataTypeName;
            EntityTypeName = notification.EntityTypeName;
            EntityTypeAssemblyQualifiedName = notification.EntityTypeAssemblyQualifiedName;
            EntityId = notification.EntityId;
            Severity = notification.Severity;
        }

        public virtual int? TenantId { get; set; }
        public virtual string NotificationName { get; set; }
        public virtual string Data { get; set; }
        public virtual string DataTypeName { get; set; }
        public virtual string EntityTypeName { get; set; }
        public virtual string EntityTypeAssemblyQualifiedName { get; set; }
        public virtual string EntityId { get; set; }
        public virtual NotificationSeverity Severity { get; set; }

        /// <summary>
        /// The stored data is read back as the type recorded with it (plain data when none is).
        /// </summary>
        public TenantNotification ToTenantNotification()
        {
            var dataType = DataTypeName == null ? null : System.Type.GetType(DataTypeName);
            return new TenantNotification
            {
                Id = Id,
                TenantId = TenantId,
                NotificationName = NotificationName,
                Data = Data == null ? null : (NotificationData)JsonConvert.DeserializeObject(Data, dataType ?? typeof(NotificationData)),
                EntityTypeName = EntityTypeName,
                EntityType = EntityTypeAssemblyQualifiedName == null ? null : System.Type.GetType(EntityTypeAssemblyQualifiedName),
                EntityId = EntityId == null ? null : JsonConvert.DeserializeObject(EntityId),
                Severity = Severity,
                CreationTime = CreationTime
            };
        }
    }

    [Serializable]
    public class UserNotification : EntityDto<Guid>
    {
        public int? TenantId { get; set; }
        public long UserId { get; set; }
        public UserNotificationState State { get; set; }
        public TenantNotification Notification { get; set; }
    }

    [Serializable]
    public class UserNotificationInfo : Entity<Guid>, IHasCreationTime, IMayHaveTenant
    {
        public UserNotificationInfo()
        {
            Id = Guid.NewGuid();
            State = UserNotificationState.Unread;
            CreationTime = Timing.Clock.Now;
        }

        public virtual int? TenantId { get; set; }
        public virtual long UserId { get; set; }
        public virtual Guid TenantNotificationId { get; set; }
        public virtual UserNotificationState State { get; set; }
        public virtual DateTime CreationTime { get; set; }

        public UserNotification ToUserNotification(TenantNotification tenantNotification)
        {
            return new UserNotification
            {
                Id = Id,
                TenantId = TenantId,
                UserId = UserId,
                State = State,
                Notification = tenantNotification
            };
        }
    }

    public interface INotificationStore
    {
        Task InsertNotificationAsync(NotificationInfo notification);
        Task<NotificationInfo> GetNotificationOrNullAsync(Guid notificationId);
        Task InsertUserNotificationAsync(UserNotificationInfo userNotification);
        Task InsertTenantNotificationAsync(TenantNotificationInfo tenantNotificationInfo);
        Task DeleteNotificationAsync(NotificationInfo notification);
    }

    public interface INotificationPublisher
    {
        Task PublishAsync(string notificationName, NotificationData data = null, EntityIdentifier entityIdentifier = null,
            NotificationSeverity severity = NotificationSeverity.Info, UserIdentifier[] userIds = null,
            UserIdentifier[] excludedUserIds = null, int?[] tenantIds = null);
    }

    public interface INotificationDistributer
    {
        Task DistributeAsync(Guid notificationId);
    }

    public interface IRealTimeNotifier
    {
        Task SendNotificationsAsync(UserNotification[] userNotifications);
    }

    public class NullRealTimeNotifier : IRealTimeNotifier
    {
        public static NullRealTimeNotifier Instance { get; } = new NullRealTimeNotifier();

        public Task SendNotificationsAsync(UserNotification[] userNotifications) => Task.FromResult(0);
    }

    public static class UserIdentifierExtensions
    {
        public static string ToUserIdentifierString(this UserIdentifier userIdentifier) => userIdentifier.ToString();
    }
}
