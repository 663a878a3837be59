// Stand-in for the application framework's EF6 integration (not served here): the DbContext base
// that knows the session and the current unit of work, switches its data filters to the unit's
// settings and applies the framework's entity concepts (creation and modification times, tenant,
// soft delete) on save.
using System;
using System.Data.Common;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Abp.Domain.Uow;
using Abp.Events.Bus.Entities;
using Abp.Runtime.Session;
using Abp.Timing;
using EntityFramework.DynamicFilters;

namespace Abp.EntityFramework
{
    public abstract class AbpDbContext : DbContext
    {
        protected AbpDbContext(string nameOrConnectionString)
            : base(nameOrConnectionString)
        {
        }

        protected AbpDbContext(DbConnection existingConnection, bool contextOwnsConnection)
            : base(existingConnection, contextOwnsConnection)
        {
        }

        public IAbpSession AbpSession { get; set; } = NullAbpSession.Instance;

        public ICurrentUnitOfWorkProvider CurrentUnitOfWorkProvider { get; set; }

        public IEntityChangeEventHelper EntityChangeEventHelper { get; set; } = NullEntityChangeEventHelper.Instance;

        /// <summary>
        /// Turns the context's filters on or off as the current unit of work has them, and gives
        /// the tenant filters the unit's (else the session's) tenant.
        /// </summary>
        public virtual void Initialize()
        {
            var unitOfWork = CurrentUnitOfWorkProvider?.Current;
            if (unitOfWork != null)
            {
                foreach (var filter in unitOfWork.Filters)
                {
                    if (filter.IsEnabled)
                        this.EnableFilter(filter.FilterName);
                    else
                        this.DisableFilter(filter.FilterName);
                }
            }

            var tenantId = unitOfWork != null ? unitOfWork.GetTenantId() : AbpSession?.TenantId;
            this.SetFilterGlobalParameterValue(AbpDataFilters.MustHaveTenant, AbpDataFilters.Parameters.TenantId, tenantId ?? 0);
            this.SetFilterGlobalParameterValue(AbpDataFilters.MayHaveTenant, AbpDataFilters.Parameters.TenantId, tenantId);
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            base.OnModelCreating(modelBuilder);
            modelBuilder.Filter(AbpDataFilters.SoftDelete, (ISoftDelete d, bool isDeleted) => d.IsDeleted == isDeleted, () => false);
            modelBuilder.Filter(AbpDataFilters.MustHaveTenant, (IMustHaveTenant t, int tenantId) => t.TenantId == tenantId, () => 0);
            modelBuilder.Filter(AbpDataFilters.MayHaveTenant, (IMayHaveTenant t, int? tenantId) => t.TenantId == tenantId, () => null);
        }

        public override int SaveChanges()
        {
            ApplyAbpConcepts();
            return base.SaveChanges();
        }

        public override Task<int> SaveChangesAsync(CancellationToken cancellationToken)
        {
            ApplyAbpConcepts();
            return base.SaveChangesAsync(cancellationToken);
        }

        protected virtual void ApplyAbpConcepts()
        {
            var userId = AbpSession?.UserId;
            foreach (var entry in ChangeTracker.Entries().ToList())
            {
                switch (entry.State)
                {
                    case EntityState.Added:
                        if (entry.Entity is IHasCreationTime created && created.CreationTime == default)
                            created.CreationTime = Clock.Now;
                        if (entry.Entity is ICreationAudited creationAudited && creationAudited.CreatorUserId == null)
                            creationAudited.CreatorUserId = userId;
                        if (entry.Entity is IMustHaveTenant mustHaveTenant && mustHaveTenant.TenantId == 0)
                            mustHaveTenant.TenantId = CurrentTenantId() ?? 0;
                        if (entry.Entity is IMayHaveTenant mayHaveTenant && mayHaveTenant.TenantId == null)
                            mayHaveTenant.TenantId = CurrentTenantId();
                        break;
                    case EntityState.Modified:
                        if (entry.Entity is IHasModificationTime modified)
                            modified.LastModificationTime = Clock.Now;
                        if (entry.Entity is IModificationAudited modificationAudited)
                            modificationAudited.LastModifierUserId = userId;
                        break;
                    case EntityState.Deleted when entry.Entity is ISoftDelete softDelete:
                        // A soft-delete entity is kept and marked.
                        entry.Reload();
                        entry.State = EntityState.Modified;
                        softDelete.IsDeleted = true;
                        if (entry.Entity is IHasDeletionTime deleted)
                            deleted.DeletionTime = Clock.Now;
                        if (entry.Entity is IDeletionAudited deletionAudited)
                            deletionAudited.DeleterUserId = userId;
                        break;
                }
            }
        }

        private int? CurrentTenantId()
        {
            var unitOfWork = CurrentUnitOfWorkProvider?.Current;
            return unitOfWork != null ? unitOfWork.GetTenantId() : AbpSession?.TenantId;
        }
    }
}
