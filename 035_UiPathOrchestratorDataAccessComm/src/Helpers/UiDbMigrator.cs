using System.Collections.Generic;
using System.Data.Entity.Migrations;
using Abp.Dependency;
using Castle.MicroKernel.Registration;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.DataAccess.Common.Helpers
{
    /// <summary>
    /// The EF migrator of one database. Legacy migrations read their settings from the container,
    /// so the given settings provider is registered there when none is.
    /// </summary>
    public class UiDbMigrator : DbMigrator
    {
        public UiDbMigrator(DbMigrationsConfiguration configuration, ISettingsProvider settingsProvider, string connectionString)
            : base(RegisterSettings(configuration, settingsProvider))
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; }

        /// <summary>
        /// Before the base constructor, which already creates the context through its factory.
        /// </summary>
        private static DbMigrationsConfiguration RegisterSettings(DbMigrationsConfiguration configuration, ISettingsProvider settingsProvider)
        {
            var iocManager = IocManager.Instance;
            if (settingsProvider != null && !iocManager.IsRegistered<ISettingsProvider>())
            {
                iocManager.IocContainer.Register(Component.For<ISettingsProvider>().Instance(settingsProvider));
            }

            return configuration;
        }

        /// <summary>
        /// The migrations that are not applied yet, in the order they apply.
        /// </summary>
        public IEnumerable<string> GetPendingMigrationsWithReapply() => GetPendingMigrations();
    }
}
