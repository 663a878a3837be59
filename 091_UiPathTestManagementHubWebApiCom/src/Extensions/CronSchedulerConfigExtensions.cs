/*
 * Reports whether two cron schedule configs differ in any of the seven settings compared here.
 */
using UiPath.Scheduler.Core.Schedules.Cron;

namespace UiPath.TestManagementHub.WebApiCommon.Extensions;

public static class CronSchedulerConfigExtensions
{
    public static bool HasChanges(this CronScheduleConfig current, CronScheduleConfig expected)
    {
        // Any field not listed here is ignored, so two configs that differ only in such a field
        // are reported as unchanged.
        return current.CronExpression != expected.CronExpression ||
                current.TimeZoneId != expected.TimeZoneId ||
                current.MisfireTresholdSeconds != expected.MisfireTresholdSeconds ||
                current.MaxRetries != expected.MaxRetries ||
                current.Timeout != expected.Timeout ||
                current.Priority != expected.Priority ||
                current.RequiresTransaction != expected.RequiresTransaction;
    }
}
