/*
 * Builds the three Entity Framework contexts used by the partition merge against a given
 * connection string. Each builder passes the assembly name of its own context type to
 * UseSqlServerWithMigrations. The two IdentityServer contexts also set their default schema to
 * "identity", the same schema DbMerger uses for its SQL. Each call creates a new context that the
 * caller must dispose. The methods are virtual so subclasses can override how contexts are
 * created.
 */
using IdentityServer4.EntityFramework.DbContexts;
using IdentityServer4.EntityFramework.Options;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using System.Reflection;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Extensions;

namespace UiPath.IdentityServer.PartitionMerge
{
    public class PartitionDbContextHelper
    {
        public virtual ApplicationDbContext BuildAndGetApplicationDbContext(string connectionString)
        {
            var contextOptions = new DbContextOptionsBuilder<ApplicationDbContext>()
                .UseSqlServerWithMigrations(connectionString, typeof(ApplicationDbContext).GetTypeInfo().Assembly.GetName().Name)
                .Options;
            return new ApplicationDbContext(contextOptions);
        }
        public virtual IdentityServerConfigurationDbContext BuildAndGetIdentityServerConfigurationDbContext(string connectionString)
        {
            var contextOptions = new DbContextOptionsBuilder<IdentityServerConfigurationDbContext>()
                .UseSqlServerWithMigrations(connectionString, typeof(IdentityServerConfigurationDbContext).GetTypeInfo().Assembly.GetName().Name)
                .Options;
            // Without this schema, the IdentityServer configuration tables would map to the
            // store's default schema rather than "identity".
            var storeOptions = new ConfigurationStoreOptions { DefaultSchema = "identity" };
            return new IdentityServerConfigurationDbContext(contextOptions, storeOptions);
        }
        public virtual PersistedGrantDbContext BuildAndGetPersistedGrantDbContext(string connectionString)
        {
            var contextOptions = new DbContextOptionsBuilder<PersistedGrantDbContext>()
                .UseSqlServerWithMigrations(connectionString, typeof(PersistedGrantDbContext).GetTypeInfo().Assembly.GetName().Name)
                .Options;

            // Same schema setting as the configuration context, given here through
            // OperationalStoreOptions.
            return new PersistedGrantDbContext(contextOptions, new OperationalStoreOptions { DefaultSchema = "identity" });
        }
    }
}
