/*
 * Fluent extension methods that fill in a BackgroundTaskOptions object before a background task is
 * queued. Each method changes the options in place and returns the same instance, so calls can be
 * chained. When two calls set the same field, the later call wins. The one exception is
 * UseUowContext, which leaves an existing tenant in place. The values come from the ambient
 * request context, the current unit of work, a source task's runtime info, or explicit arguments.
 */
using System;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.Core.Web;
using UiPath.Scheduler.Core;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.Core.BackgroundTasks;

public static class BackgroundTaskOptionsExtensions
{
    public static T UseRequestContext<T>(this T options)
        where T : BackgroundTaskOptions
    {
        var context = RequestContextProvider.Current;
        // With no ambient request context the options are returned unchanged.
        if (context != null)
        {
            options.UserId = context.UserId;
            options.TenantId = context.TenantId;
            // A default correlation id is stored as null instead of being copied.
            options.CorrelationId = context.CorrelationId == default ? null : context.CorrelationId;
        }

        return options;
    }

    public static T UseUowContext<T>(this T options, Abp.Domain.Uow.IUnitOfWorkManager unitOfWorkManager)
        where T : BackgroundTaskOptions
    {
        // we should not override the context if there is an ambient uow
        if (unitOfWorkManager.Current != null)
        {
            // The ??= only fills TenantId while it is still null, so a tenant set by an earlier
            // call is kept.
            options.TenantId ??= unitOfWorkManager.Current.GetTenantId();
        }

        return options;
    }

    public static T UseTaskContext<T>(this T options, IUiBackgroundTaskRuntimeInfoBase sourceTaskInfo)
        where T : BackgroundTaskOptions
    {
        if (sourceTaskInfo is not null)
        {
            // All three fields are overwritten with the source task's values, including nulls.
            options.TenantId = sourceTaskInfo.TenantId;
            options.CorrelationId = sourceTaskInfo.CorrelationId;
            options.UserId = sourceTaskInfo.UserId;
        }

        return options;
    }

    public static T DelayFor<T>(this T options, TimeSpan delay)
        where T : BackgroundTaskOptions
    {
        // The time is taken in UTC at call time; a delay of 5 minutes at 12:00 UTC schedules 12:05
        // UTC.
        options.ScheduledTime = DateTime.UtcNow.Add(delay);
        return options;
    }

    public static T AsLocked<T>(this T options, Guid serviceInstanceId, TimeSpan? lockedTimeout = null)
        where T : BackgroundTaskOptions
    {
        options.AcquiredBy = serviceInstanceId;
        // A null timeout keeps whatever AcquiredTimeout the options already had.
        if (lockedTimeout != null)
        {
            options.AcquiredTimeout = lockedTimeout;
        }

        return options;
    }

    public static T AsLocked<T>(this T options, TimeSpan? lockedTimeout = null)
        where T : BackgroundTaskOptions
    {
        // Marks the task as acquired by a freshly generated owner id.
        return options.AsLocked(Guid.NewGuid(), lockedTimeout);
    }

    public static T WithTenant<T>(this T options, int? tenantId)
        where T : BackgroundTaskOptions
    {
        options.TenantId = tenantId;
        return options;
    }

    public static T WithUser<T>(this T options, long? userId)
        where T : BackgroundTaskOptions
    {
        options.UserId = userId;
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
}
