/*
 * Builds and adjusts BackgroundTaskOptions through chainable extension methods. Each modifier sets
 * fields on the instance it receives and returns that same instance. The generic T keeps the
 * caller's derived options type through the chain. ToBackgroundTaskOptions is the entry point from
 * a TaskOptions value, and the other methods layer tenant, correlation, scheduling, locking and
 * retry settings on top of it.
 */
namespace UiPath.Scheduler.Core.BackgroundTasks.Extensions;

public static class TaskOptionsExtensions
{
    public static BackgroundTaskOptions ToBackgroundTaskOptions(this TaskOptions taskOptions)
    {
        // A null TaskOptions still yields usable options: Normal priority, no transaction, and
        // null Timeout and MaxRetries.
        return new BackgroundTaskOptions
        {
            Priority = taskOptions?.Priority ?? BackgroundTaskPriority.Normal,
            RequiresTransaction = taskOptions?.RequiresTransaction == true,
            Timeout = taskOptions?.Timeout,
            MaxRetries = taskOptions?.MaxRetries
        };
    }

    public static T UseTaskContext<T>(this T options, IBackgroundTaskRuntimeInfo sourceTaskInfo)
        where T : BackgroundTaskOptions
    {
        // A null source leaves the tenant, user and correlation fields as they were.
        if (sourceTaskInfo != null)
        {
            options.TenantId = sourceTaskInfo.TenantKey;
            options.UserId = sourceTaskInfo.UserKey;
            options.CorrelationId = sourceTaskInfo.CorrelationId;
        }

        return options;
    }

    public static T DelayFor<T>(this T options, TimeSpan delay)
        where T : BackgroundTaskOptions
    {
        // The time is taken from UtcNow at the moment of the call, so a delay of 5 minutes at
        // 10:00 UTC schedules the task for 10:05 UTC.
        options.ScheduledTime = DateTime.UtcNow.Add(delay);
        return options;
    }

    public static T AsLocked<T>(this T options, Guid serviceInstanceId, TimeSpan? lockedTimeout = null)
        where T : BackgroundTaskOptions
    {
        options.AcquiredBy = serviceInstanceId;
        // A null timeout keeps any AcquiredTimeout that was set earlier instead of clearing it.
        if (lockedTimeout.HasValue)
            options.AcquiredTimeout = lockedTimeout;
        return options;
    }

    public static T AsLocked<T>(this T options, TimeSpan? lockedTimeout = null)
        where T : BackgroundTaskOptions
    {
        // Each call generates a new random instance id, so two calls never claim the same lock
        // holder.
        return AsLocked(options, Guid.NewGuid(), lockedTimeout);
    }

    public static T WithTenant<T>(this T options, KeyValue tenantId)
        where T : BackgroundTaskOptions
    {
        options.TenantId = tenantId;
        return options;
    }

    public static T WithCorrelationId<T>(this T options, Guid? correlationId)
        where T : BackgroundTaskOptions
    {
        options.CorrelationId = correlationId;
        return options;
    }

    public static T WithOptions<T>(this T options, Action<T> optionsSetter)
        where T : BackgroundTaskOptions
    {
        // The setter acts on the same instance that is returned; a null setter throws when it is
        // invoked.
        optionsSetter(options);
        return options;
    }

    public static T WithPriority<T>(this T options, BackgroundTaskPriority priority)
        where T : BackgroundTaskOptions
    {
        options.Priority = priority;
        return options;
    }

    public static T WithTimeout<T>(this T options, TimeSpan timeout)
        where T : BackgroundTaskOptions
    {
        options.Timeout = timeout;
        return options;
    }

    public static T WithMaxRetries<T>(this T options, int maxRetries)
        where T : BackgroundTaskOptions
    {
        options.MaxRetries = maxRetries;
        return options;
    }

    public static T WithDeduplicationScope<T>(this T options, string deduplicationScope)
        where T : BackgroundTaskOptions
    {
        options.DeduplicationScope = deduplicationScope;
        return options;
    }
    
    public static T WithScheduledTime<T>(this T options, DateTime scheduledTime)
        where T : BackgroundTaskOptions
    {
        // The time is stored exactly as given, with no conversion to UTC, unlike DelayFor.
        options.ScheduledTime = scheduledTime;
        return options;
    }
}
