/*
 * Binds a schedule type name to a scheduler implementation and deserializes and validates that
 * schedule's stored configuration. It calls the scheduler's GetNextExecutionOptionsAsync through a
 * delegate compiled once from an expression tree. SchedulerResolutionCache holds one resolution
 * per name for the life of the process.
 */
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Scheduler.Core.Extensions;
using UiPath.Scheduler.Core.Schedules;
using UiPath.Scheduler.Core.Serialization;

namespace UiPath.Scheduler.Core.ComponentResolution;

public class SchedulerResolution : ISchedulerResolution
{
    private readonly SchedulerInvokerDelegate _invoker;

    public SchedulerResolution(string name, Type resolvedSchedulerType)
    {
        Name = name;
        // SchedulerTypeInfo throws InvalidOperationException unless exactly one IScheduler<>
        // interface matches. Its generic argument becomes the configuration type used by
        // deserialization and by the compiled call.
        TypeInfo = new SchedulerTypeInfo(resolvedSchedulerType);

        // Compiled after TypeInfo is assigned, since the expression is built from its interface
        // and configuration types.
        _invoker = BuildInvokerExpression().Compile();
    }

    public string Name { get; }

    public SchedulerTypeInfo TypeInfo { get; }

    public object ResolveConfiguration(IScheduleInfo schedule, Type schedulerResolvedType)
    {
        // A scheduler type other than the one cached under this name is refused, because the
        // cached configuration type and delegate belong to the registered type.
        if (schedulerResolvedType != TypeInfo.SchedulerType)
        {
            throw new InvalidOperationException($"Scheduler for {schedule.ScheduleType} is registered with multiple schedulers (registered='{TypeInfo.SchedulerType.GetFullName()}', resolved='{schedulerResolvedType.GetFullName()}').");
        }

        // CheckConfiguration throws when deserialization yields null or an object not assignable
        // to ConfigurationType.
        var configuration = SerializationHelper.Deserialize(schedule.Configuration, TypeInfo.ConfigurationType);
        TypeInfo.CheckConfiguration(configuration);

        return configuration;
    }

    /// <summary>
    /// Invoke scheduler's get next execution options
    /// </summary>
    /// <param name="scheduler">Scheduler resolved instance</param>
    /// <param name="schedule">Schedule info</param>
    /// <param name="configuration">Scheduler configuration</param>
    /// <param name="scheduleArgs">Schedule arguments</param>
    /// <param name="ct">CancellationToken</param>
    /// <returns>Scheduled task options</returns>
    public Task<ScheduledBackgroundTaskOptions> InvokeGetNextExecutionOptionsAsync(IScheduler scheduler, IScheduleInfo schedule, object configuration, ScheduleArgs scheduleArgs, CancellationToken ct = default)
    {
        return _invoker(scheduler, schedule, configuration, scheduleArgs, ct);
    }

    /// <summary>
    /// Builds (scheduler, schedule, configuration, scheduleArgs, ct) =&gt;
    /// ((IScheduler&lt;TConfig&gt;)scheduler).GetNextExecutionOptionsAsync(schedule,
    /// (TConfig)configuration, scheduleArgs, ct). Only the scheduler and configuration are cast;
    /// the other parameters keep their static types.
    /// </summary>
    private Expression<SchedulerInvokerDelegate> BuildInvokerExpression()
    {
        var method = TypeInfo.InterfaceType.GetMethod(nameof(IScheduler<object>.GetNextExecutionOptionsAsync), new[] { typeof(IScheduleInfo), TypeInfo.ConfigurationType, typeof(ScheduleArgs), typeof(CancellationToken) });
        var schedulerParam = Expression.Parameter(typeof(object), "scheduler");
        var scheduleParam = Expression.Parameter(typeof(IScheduleInfo), "schedule");
        var configurationParam = Expression.Parameter(typeof(object), "configuration");
        var scheduleArgsParam = Expression.Parameter(typeof(ScheduleArgs), "scheduleArgs");
        var ctParam = Expression.Parameter(typeof(CancellationToken), "ct");
        var call = Expression.Call(Expression.Convert(schedulerParam, method.DeclaringType),
            method,
            scheduleParam,
            Expression.Convert(configurationParam, TypeInfo.ConfigurationType),
            scheduleArgsParam,
            ctParam);

        return Expression.Lambda<SchedulerInvokerDelegate>(
            call,
            schedulerParam, scheduleParam, configurationParam, scheduleArgsParam, ctParam);
    }
}

public static class SchedulerResolutionCache
{
    internal static ConcurrentDictionary<string, ISchedulerResolution> Items { get; } = new ConcurrentDictionary<string, ISchedulerResolution>();

    public static ISchedulerResolution GetOrAdd(string name, Type schedulerType)
    {
        // The first type stored for a name wins. A later call with another type gets the cached
        // resolution, and the mismatch surfaces only in ResolveConfiguration.
        return Items.GetOrAdd(name, _n => new SchedulerResolution(_n, schedulerType));
    }
}
