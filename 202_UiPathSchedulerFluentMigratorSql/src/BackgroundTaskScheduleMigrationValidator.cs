/*
 * Runs the shared migration check for a schedule type. The assembly must hold a concrete subclass
 * of the schedule table migration whose first generic argument is TSchedule and which carries a
 * Migration attribute.
 */
using System;
using System.Reflection;
using UiPath.Scheduler.Core.Schedules.Model;
namespace UiPath.Scheduler.FluentMigrator.SqlServer
{
    public static class BackgroundTaskScheduleMigrationValidator
    {
        static readonly Type[] _expectedMigrationTypes = new Type[]
        {
            typeof(MigrationBackgroundTaskScheduleCreateTable<,>)
        };

        public static void Validate<TSchedule, TTenantKey>(Assembly migrationsAssembly)
            where TSchedule : ScheduleInfo<TTenantKey>
        {
            BaseMigrationValidator.Validate<TSchedule>(
                _expectedMigrationTypes,
                migrationsAssembly);
        }
    }
}
