/*
 * Checks that a migrations assembly implements the four background task migration bases for the
 * task type TTask, in the order listed. It hands that list to the shared validator, which throws
 * on a missing or misordered migration.
 */
using System;
using System.Reflection;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.FluentMigrator.SqlServer
{
    public static class BackgroundTaskMigrationValidator
    {
        static readonly Type[] _expectedMigrationTypes = new Type[]
        {
            typeof(MigrationBackgroundTaskCreateTable<,,>),
            typeof(MigrationBackgroundTaskAddDeduplicationScope<,,>),
            typeof(MigrationBackgroundTaskAddScheduleSupport<,,>),
            typeof(MigrationBackgroundTasksAddContextPropertiesColumn<,,>)
        };

        public static void Validate<TTask>(Assembly migrationsAssembly)
            where TTask : class, IBackgroundTaskInfo, new()
        {
            BaseMigrationValidator.Validate<TTask>(
                _expectedMigrationTypes,
                migrationsAssembly);
        }
    }
}
