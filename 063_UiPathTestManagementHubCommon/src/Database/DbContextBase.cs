using System.Linq.Expressions;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Services;

namespace UiPath.TestManagementHub.Common.Database
{
    /// <summary>
    /// Applies tenant, project and soft-delete query filters to every entity type by the interfaces
    /// it implements.
    /// </summary>
    public abstract class DbContextBase : DbContext
    {
        private readonly IContextPropertiesProvider _contextPropertiesProvider;

        /// <summary>
        /// The sequence name in this default SQL is a placeholder token left as is.
        /// </summary>
        protected const string FASTGUID = "(dbo.FastGuidSeq(NEWID(), NEXT VALUE FOR _Sequence_Name_))";

        protected DbContextBase(IContextPropertiesProvider contextPropertiesProvider, DbContextOptions options)
            : base(options)
        {
            _contextPropertiesProvider = contextPropertiesProvider;
        }

        /// <summary>
        /// These properties are read through the context instance, so filters see the current
        /// provider values on each query rather than values fixed when the model was built.
        /// </summary>
        private Guid? Tenant => _contextPropertiesProvider.GetCurrentTenantKey();

        private bool TenantFilterDisabled => _contextPropertiesProvider.TenantFilterDisabled;

        private bool SoftDeleteFilterDisabled => _contextPropertiesProvider.SoftDeleteFilterDisabled;

        private Guid? ProjectId => _contextPropertiesProvider.GetCurrentProjectId();

        private bool ProjectFilterDisabled => _contextPropertiesProvider.ProjectFilterDisabled;

        /// <summary>
        /// Stops tracking the entity with the same type and key as the given one, so a row that
        /// failed to save is not sent again; false when none is tracked.
        /// </summary>
        public bool TryRemove(object entity)
        {
            var tracked = entity == null ? null : ChangeTracker.Entries().FirstOrDefault(e => e.Metadata.ClrType == entity.GetType() &&
                e.Metadata.FindPrimaryKey().Properties.All(p => Equals(e.Property(p.Name).CurrentValue, p.PropertyInfo?.GetValue(entity))));
            if (tracked == null)
            {
                return false;
            }

            tracked.State = EntityState.Detached;
            return true;
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            foreach (var entityType in modelBuilder.Model.GetEntityTypes())
            {
                // The two tenant interfaces have clashing filter rules, so an entity with both is
                // rejected at model build.
                if (typeof(ITenantAware).IsAssignableFrom(entityType.ClrType) &&
                    typeof(IMayBeTenantAware).IsAssignableFrom(entityType.ClrType))
                {
                    throw new InvalidOperationException($"Entity {entityType.ClrType} cannot have both ITenantAware and IMayBeTenantAware");
                }
                
                // With no current tenant, tenant-aware rows are hidden unless the filter is
                // disabled.
                entityType.AddQueryFilter<ITenantAware>(tenantAwareEntity => TenantFilterDisabled || (Tenant != null) && tenantAwareEntity.TenantId == Tenant);

                // Rows with a null TenantId are shared and visible to every tenant.
                entityType.AddQueryFilter<IMayBeTenantAware>(tenantAwareEntity =>
                    TenantFilterDisabled || ((tenantAwareEntity.TenantId == null) || (tenantAwareEntity.TenantId == Tenant)));

                // A null current project means no project filtering, unlike the tenant rule above.
                entityType.AddQueryFilter<IProjectAware>(projectAwareEntity => ProjectFilterDisabled ||
                                                                               ProjectId == null ||
                                                                               projectAwareEntity.ProjectId == ProjectId);

                entityType.AddQueryFilter<IConnectorProjectAware>(connectorProjectAwareEntity => ProjectFilterDisabled ||
                                                                            ProjectId == null ||
                                                                            connectorProjectAwareEntity.TmProjectId == ProjectId);

                // Soft-deleted rows stay hidden unless the provider disables this filter.
                entityType.AddQueryFilter<ISoftDeletable>(entity =>
                    SoftDeleteFilterDisabled ||
                    entity.IsDeleted == false);

                modelBuilder.SetPropertyConverters(entityType);
            }
        }
    }
}
