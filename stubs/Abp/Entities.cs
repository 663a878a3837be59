// Stand-in for the application framework's entity base classes (not served for .NET Framework).
using System;
using System.Collections.Generic;

namespace Abp.Domain.Entities
{
    public interface IEntity<TPrimaryKey>
    {
        TPrimaryKey Id { get; set; }
        bool IsTransient();
    }

    public interface IEntity : IEntity<int> { }

    public abstract class Entity<TPrimaryKey> : IEntity<TPrimaryKey>
    {
        public virtual TPrimaryKey Id { get; set; }

        public virtual bool IsTransient() => EqualityComparer<TPrimaryKey>.Default.Equals(Id, default(TPrimaryKey));

        public override bool Equals(object obj)
        {
            var other = obj as Entity<TPrimaryKey>;
            if (other == null || other.GetType() != GetType())
                return false;
            if (ReferenceEquals(this, other))
                return true;
            return !IsTransient() && !other.IsTransient() && Id.Equals(other.Id);
        }

        public override int GetHashCode() => IsTransient() ? base.GetHashCode() : Id.GetHashCode();

        public override string ToString() => $"[{GetType().Name} {Id}]";
    }

    public abstract class Entity : Entity<int>, IEntity { }

    public interface IMustHaveTenant
    {
        int TenantId { get; set; }
    }

    public interface IMayHaveTenant
    {
        int? TenantId { get; set; }
    }

    public interface ISoftDelete
    {
        bool IsDeleted { get; set; }
    }

    public interface IPassivable
    {
        bool IsActive { get; set; }
    }

    public class EntityNotFoundException : AbpException
    {
        public EntityNotFoundException(Type entityType, object id)
            : base($"There is no such an entity. Entity type: {entityType.FullName}, id: {id}")
        {
            EntityType = entityType;
            Id = id;
        }

        public Type EntityType { get; }
        public object Id { get; }
    }
}

namespace Abp.Domain.Entities.Auditing
{
    public interface IHasCreationTime { DateTime CreationTime { get; set; } }
    public interface ICreationAudited : IHasCreationTime { long? CreatorUserId { get; set; } }
    public interface IHasModificationTime { DateTime? LastModificationTime { get; set; } }
    public interface IModificationAudited : IHasModificationTime { long? LastModifierUserId { get; set; } }
    public interface IAudited : ICreationAudited, IModificationAudited { }
    public interface IHasDeletionTime : ISoftDelete { DateTime? DeletionTime { get; set; } }
    public interface IDeletionAudited : IHasDeletionTime { long? DeleterUserId { get; set; } }
    public interface IFullAudited : IAudited, IDeletionAudited { }

    public abstract class CreationAuditedEntity<TPrimaryKey> : Entity<TPrimaryKey>, ICreationAudited
    {
        protected CreationAuditedEntity()
        {
            CreationTime = Timing.Clock.Now;
        }

        public virtual DateTime CreationTime { get; set; }
        public virtual long? CreatorUserId { get; set; }
    }

    public abstract class CreationAuditedEntity : CreationAuditedEntity<int>, IEntity { }

    public abstract class AuditedEntity<TPrimaryKey> : CreationAuditedEntity<TPrimaryKey>, IAudited
    {
        public virtual DateTime? LastModificationTime { get; set; }
        public virtual long? LastModifierUserId { get; set; }
    }

    public abstract class AuditedEntity : AuditedEntity<int>, IEntity { }

    public abstract class FullAuditedEntity<TPrimaryKey> : AuditedEntity<TPrimaryKey>, IFullAudited
    {
        public virtual bool IsDeleted { get; set; }
        public virtual long? DeleterUserId { get; set; }
        public virtual DateTime? DeletionTime { get; set; }
    }

    public abstract class FullAuditedEntity : FullAuditedEntity<int>, IEntity { }
}

namespace Abp.Application.Services.Dto
{
    public interface IEntityDto<TPrimaryKey> { TPrimaryKey Id { get; set; } }

    public class EntityDto<TPrimaryKey> : IEntityDto<TPrimaryKey>
    {
        public EntityDto() { }

        public EntityDto(TPrimaryKey id) { Id = id; }

        public TPrimaryKey Id { get; set; }
    }

    public class EntityDto : EntityDto<int>
    {
        public EntityDto() { }

        public EntityDto(int id) : base(id) { }
    }
}
