// Stand-in for the module-zero library's EF6 integration (not served here): the migrator of the
// host database, which applies the context's migrations configuration to the host's connection
// string inside a unit of work that suppresses any ambient transaction.
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System.Transactions;
using Abp.Dependency;
using Abp.Domain.Uow;
using Abp.MultiTenancy;

namespace Abp.Zero.EntityFramework
{
    public abstract class AbpZeroDbMigrator<TDbContext, TConfiguration> : ITransientDependency
        where TDbContext : DbContext
        where TConfiguration : DbMigrationsConfiguration<TDbContext>, new()
    {
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly IDbPerTenantConnectionStringResolver _connectionStringResolver;
        private readonly IIocResolver _iocResolver;

        protected AbpZeroDbMigrator(
            IUnitOfWorkManager unitOfWorkManager,
            IDbPerTenantConnectionStringResolver connectionStringResolver,
            IIocResolver iocResolver)
        {
            _unitOfWorkManager = unitOfWorkManager;
            _connectionStringResolver = connectionStringResolver;
            _iocResolver = iocResolver;
        }

        public virtual void CreateOrMigrateForHost()
        {
            var connectionString = _connectionStringResolver.GetNameOrConnectionString(
                new ConnectionStringResolveArgs(MultiTenancySides.Host) { ["DbContextType"] = typeof(TDbContext) });

            using var uow = _unitOfWorkManager.Begin(TransactionScopeOption.Suppress);
            var configuration = new TConfiguration
            {
                TargetDatabase = new DbConnectionInfo(connectionString, "System.Data.SqlClient")
            };
            new DbMigrator(configuration).Update();
            uow.Complete();
        }
    }
}
