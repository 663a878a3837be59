using Abp.Dependency;
using Castle.MicroKernel.Registration;
using UiPath.Orchestrator.Configuration;

namespace UiPath.Orchestrator.Setup.DatabaseMigration
{
    /// <summary>
    /// Creates the migrator of each database type from the components registered last.
    /// </summary>
    public static class DatabaseMigratorFactory
    {
        private static IIocManager _iocManager;

        /// <summary>
        /// Registers the settings and the migrators. Without a container a new one is made, so each
        /// registration starts from the settings it is given.
        /// </summary>
        public static void RegisterComponents(string webConfigPath, ISettingsProvider settingsProvider, IIocManager iocManager)
        {
            iocManager ??= new IocManager();
            iocManager.IocContainer.Register(Component.For<ISettingsProvider>().Instance(settingsProvider));
            iocManager.Register<DatabaseMigrator>(DependencyLifeStyle.Transient);
            iocManager.Register<AnalyticsDatabaseMigrator>(DependencyLifeStyle.Transient);
            iocManager.Register<TestAutomationDbMigrator>(DependencyLifeStyle.Transient);
            _iocManager = iocManager;
        }

        public static DatabaseMigrator Create() => _iocManager.Resolve<DatabaseMigrator>();

        public static AnalyticsDatabaseMigrator CreateAnalyticsDbMigrator() => _iocManager.Resolve<AnalyticsDatabaseMigrator>();

        public static TestAutomationDbMigrator CreateTestAutomationDbMigrator() => _iocManager.Resolve<TestAutomationDbMigrator>();
    }
}
