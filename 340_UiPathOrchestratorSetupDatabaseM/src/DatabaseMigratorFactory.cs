using System;
using Abp.BackgroundJobs;
using Abp.Configuration.Startup;
using Abp.Dependency;
using Castle.MicroKernel.Registration;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Scheduling.Configuration;
using UiPath.Orchestrator.Scheduling.Manager;

namespace UiPath.Orchestrator.Setup.DatabaseMigration
{
    /// <summary>
    /// Creates the migrator of each database type from the components registered last.
    /// </summary>
    public static class DatabaseMigratorFactory
    {
        private static IIocManager _iocManager;

        /// <summary>
        /// Registers the settings, the internal jobs' scheduler (the config file's quartz section)
        /// and the migrators. Without a container a new one is made, so each registration starts
        /// from the settings it is given.
        /// </summary>
        public static void RegisterComponents(string webConfigPath, ISettingsProvider settingsProvider, IIocManager iocManager)
        {
            iocManager ??= new IocManager();
            iocManager.IocContainer.Register(
                Component.For<ISettingsProvider>().Instance(settingsProvider),
                Component.For<IUiPathAbpQuartzConfiguration>().Instance(new FileAbpQuartzConfiguration(settingsProvider, webConfigPath)),
                Component.For<IBackgroundJobConfiguration>().Instance(new NoJobExecution()),
                Component.For<ISystemJobsManager>().ImplementedBy<QuartzSystemJobsManager>().LifestyleSingleton());
            iocManager.Register<DatabaseMigrator>(DependencyLifeStyle.Transient);
            iocManager.Register<AnalyticsDatabaseMigrator>(DependencyLifeStyle.Transient);
            iocManager.Register<TestAutomationDbMigrator>(DependencyLifeStyle.Transient);
            _iocManager = iocManager;
        }

        public static DatabaseMigrator Create() => _iocManager.Resolve<DatabaseMigrator>();

        public static AnalyticsDatabaseMigrator CreateAnalyticsDbMigrator() => _iocManager.Resolve<AnalyticsDatabaseMigrator>();

        public static TestAutomationDbMigrator CreateTestAutomationDbMigrator() => _iocManager.Resolve<TestAutomationDbMigrator>();

        /// <summary>
        /// The setup schedules the internal jobs and runs none.
        /// </summary>
        private sealed class NoJobExecution : IBackgroundJobConfiguration
        {
            public bool IsJobExecutionEnabled { get; set; }

            public int? CleanUserTokenPeriod { get; set; }

            public TimeSpan? UserTokenExpirationPeriod { get; set; }

            public int MaxWaitingJobToProcessPerPeriod { get; set; }

            public IAbpStartupConfiguration AbpConfiguration => null;
        }
    }
}
