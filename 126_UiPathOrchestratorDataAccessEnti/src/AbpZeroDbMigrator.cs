/*
 * Binds ABP Zero's generic database migrator to UiPathDbContext and its DbConfiguration
 * migrations, adding no behaviour of its own.
 */
using Abp.Domain.Uow;
using Abp.MultiTenancy;
using Abp.Zero.EntityFramework;
using Abp.Dependency;
using UiPath.Orchestrator.DataAccess.EntityFramework.EntityFramework;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Migrations
{
    public class AbpZeroDbMigrator : AbpZeroDbMigrator<UiPathDbContext, DbConfiguration>
    {
        /// <summary>
        /// Forwards all three dependencies unchanged to the base constructor.
        /// </summary>
        public AbpZeroDbMigrator(
            IUnitOfWorkManager unitOfWorkManager,
            IDbPerTenantConnectionStringResolver connectionStringResolver,
            IIocResolver iocResolver) : base(unitOfWorkManager, connectionStringResolver, iocResolver)
        {
        }
    }
}
