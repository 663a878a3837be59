using Duende.IdentityServer.EntityFramework.DbContexts;
using Duende.IdentityServer.EntityFramework.Options;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using System.Reflection;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Extensions;

namespace UiPath.IdentityServer.PartitionMerge
{
    /// <summary>
    /// Builds the database contexts without dependency injection; the methods are virtual so tests
    /// can override them.
    /// </summary>
    public class PartitionDbContextHelper
    {
        public virtual ApplicationDbContext BuildAndGetApplicationDbContext(string connectionString)
        {
            var contextOptions = new DbContextOptionsBuilder<ApplicationDbContext>()
                .UseSqlServerWithMigrations(connectionString, typeof(ApplicationDbContext).GetTypeInfo().Assembly.GetName().Name)
                .Options;
            // An empty configuration is passed because the context constructor asks for one; this
            // path reads no settings from it.
            IConfigurationManager configurationManager = new ConfigurationManager();

            return new ApplicationDbContext(contextOptions, configurationManager);
        }
        public virtual IdentityServerConfigurationDbContext BuildAndGetIdentityServerConfigurationDbContext(string connectionString)
        {
            var contextOptions = new DbContextOptionsBuilder<IdentityServerConfigurationDbContext>()
                .UseSqlServerWithMigrations(connectionString, typeof(IdentityServerConfigurationDbContext).GetTypeInfo().Assembly.GetName().Name)
                .Options;
            // Store tables are in the identity schema, which matches the schema the merger
            // queries.
            var storeOptions = new ConfigurationStoreOptions { DefaultSchema = "identity" };
            IConfigurationManager configurationManager = new ConfigurationManager();

            // The last argument is passed as false to the context constructor, as the constructor
            // asks for it.
            return new IdentityServerConfigurationDbContext(contextOptions, storeOptions, configurationManager, false);
        }
        public virtual PersistedGrantDbContext BuildAndGetPersistedGrantDbContext(string connectionString)
        {
            var contextOptions = new DbContextOptionsBuilder<PersistedGrantDbContext>()
                .UseSqlServerWithMigrations(connectionString, typeof(PersistedGrantDbContext).GetTypeInfo().Assembly.GetName().Name)
                .Options;

            var context = new PersistedGrantDbContext(contextOptions);
            // The schema is set after construction because this constructor takes only the
            // options.
            context.StoreOptions = new OperationalStoreOptions { DefaultSchema = "identity" };

            return context;
        }
    }
}
