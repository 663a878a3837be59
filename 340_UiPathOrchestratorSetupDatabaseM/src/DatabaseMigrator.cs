using System;
using System.Collections.Generic;
using System.Linq;
using Abp.Dependency;
using Abp.Threading;
using UiPath.Orchestrator.Application.BackgroundJobs;
using UiPath.Orchestrator.Configuration;
using UiPath.Orchestrator.Core.BackgroundJobs.System;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations;
using UiPath.Orchestrator.DataAccess.EntityFramework.Migrations.SeedData;
using UiPath.Orchestrator.Scheduling.Validators;
using UiPath.Orchestrator.Setup.DatabaseMigration.Helpers;
using UiPath.Orchestrator.Setup.DatabaseMigration.Validation;

namespace UiPath.Orchestrator.Setup.DatabaseMigration
{
    /// <summary>
    /// The migrator of the main ("Default") database: its migrations and seed, its internal
    /// (system) jobs and its validation.
    /// </summary>
    public class DatabaseMigrator : DatabaseMigratorBase<DatabaseSqlMigrator, DbConfiguration>
    {
        private const string InvalidCronWarning = "InvalidCron";

        /// <summary>
        /// The internal jobs and their schedules (Quartz cron): the tenant clean-up on its own default
        /// cron; the others hourly, every minute, daily at midnight or every ten minutes.
        /// </summary>
        private static readonly ISystemJobDescriptor[] InternalJobs =
        {
            new SystemJobDescriptor<AggregateLicenseUsageStatsJob>("0 0 * * * ?"),
            new SystemJobDescriptor<DetectNotRespondingRobotsJob>("0 * * * * ?"),
            new SystemJobDescriptor<GenerateReportsJob>("0 0 * * * ?"),
            new SystemJobDescriptor<NotificationDistributerJob>("0 * * * * ?"),
            new SystemJobDescriptor<PurgeOldErrorLogsJob>("0 0 0 * * ?"),
            new SystemJobDescriptor<SendDailyAlertMailJob>("0 0 0 * * ?"),
            new SystemJobDescriptor<SendLicenseExpirationAlertMailJob>("0 0 0 * * ?"),
            new SystemJobDescriptor<SendPeriodicErrorMailAsync>("0 0/10 * * * ?"),
            new SystemJobDescriptor<UpdateUncompletedItemsJob>("0 0/10 * * * ?"),
            new SystemJobDescriptor<TenantsCleanupJob>(TenantsCleanupJob.DefaultCron),
        };

        private readonly ISettingsProvider _settingsProvider;
        private readonly IIocResolver _iocResolver;
        private DatabaseSqlMigrator _sqlMigrator;

        public DatabaseMigrator(ISettingsProvider settingsProvider, IIocResolver iocResolver)
        {
            _settingsProvider = settingsProvider;
            _iocResolver = iocResolver;
        }

        /// <summary>
        /// Made on first use, so a missing connection string is refused by the operation itself.
        /// </summary>
        protected override DatabaseSqlMigrator SqlMigrator => _sqlMigrator ??= new DatabaseSqlMigrator(_settingsProvider);

        public string ConnectionString => SqlMigrator.ConnectionString;

        /// <summary>
        /// The seed's values, read when the database is updated to its latest migration.
        /// </summary>
        public InitialSeedArguments SeedArguments => MigrationConfiguration.SeedArguments;

        /// <summary>
        /// The scheduler is made only here, so the other operations don't need its configuration.
        /// </summary>
        public void InitializeInternalJobs() => AsyncHelper.RunSync(() => _iocResolver.Resolve<ISystemJobsManager>().SetupSystemJobsAsync(InternalJobs));

        public void ClearInternalJobs() => AsyncHelper.RunSync(() => _iocResolver.Resolve<ISystemJobsManager>().ClearSystemJobsAsync());

        /// <summary>
        /// Disables the enabled schedules whose cron the scheduler can't read, one warning each; a
        /// check that can't run is a warning with its exception.
        /// </summary>
        public override List<DatabaseValidationWarning> ValidateDatabase()
        {
            try
            {
                return SchedulesCronExpressionValidator.DisableSchedulesWithInvalidQuartzCronExpressions(ConnectionString)
                    .Select(schedule => new DatabaseValidationWarning { Code = InvalidCronWarning, Details = schedule })
                    .ToList();
            }
            catch (Exception exception)
            {
                return new List<DatabaseValidationWarning> { new DatabaseValidationWarning { Code = InvalidCronWarning, Details = exception } };
            }
        }
    }
}
