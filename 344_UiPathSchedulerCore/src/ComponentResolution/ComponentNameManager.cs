using System;
using System.Collections.Concurrent;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Extensions;
using UiPath.Scheduler.Core.Schedules;
using UiPath.Scheduler.Core.TaskFlows;

namespace UiPath.Scheduler.Core.ComponentResolution;

/// <summary>
/// Maps component types to their attribute-declared names, caching each name per type.
/// </summary>
public static class ComponentNameManager
{
    private static readonly ConcurrentDictionary<Type, string> _handlerTypes = new ConcurrentDictionary<Type, string>();

    private static readonly ConcurrentDictionary<Type, string> _scheduleTypes = new ConcurrentDictionary<Type, string>();

    private static readonly ConcurrentDictionary<Type, string> _argumentDelegates = new ConcurrentDictionary<Type, string>();

    /// <summary>
    /// Returns background task handler name w/ queue specified.
    /// </summary>
    /// <typeparam name="T">Task handler type.</typeparam>
    /// <param name="queueName">Background task handler name, Optionally provided custom queue name.</param>
    /// <returns>Background task handler name.</returns>
    public static string GetHandlerType<T>(string queueName = null)
        where T : class, IBackgroundTaskHandler
    {
        return GetHandlerType(typeof(T), queueName);
    }

    /// <summary>
    /// Returns background task handler name w/ queue specified.
    /// </summary>
    /// <param name="type">Task handler type.</param>
    /// <param name="queueName">Custom queue name; optionally provided.</param>
    /// <returns>Background task handler name.</returns>
    public static string GetHandlerType(Type type, string queueName = null)
    {
        // Rejects types that are not handlers before any name lookup or caching takes place.
        if (!typeof(IBackgroundTaskHandler).IsAssignableFrom(type))
        {
            throw new InvalidOperationException(type.GetFullName() + " does not implement IBackgroundTaskHandler");
        }

        string InternalGetHandlerName(Type t)
        {
            return t.GetComponentNameFromAttribute<BackgroundTaskHandlerAttribute>(o => o.Name);
        }

        if (!_handlerTypes.TryGetValue(type, out var val))
        {
            // Racing threads may compute the name twice. Both write the same value, so the last
            // write does no harm.
            _handlerTypes[type] = val = InternalGetHandlerName(type);
        }

        // The cached name works as a format template, where {0} becomes queueName, for example
        // "Mail-{0}" with "eu" gives "Mail-eu". A null queueName formats as an empty string.
        return string.Format(val, queueName);
    }

    /// <summary>
    /// Returns schedule type name for scheduler type.
    /// </summary>
    /// <typeparam name="T">Scheduler type; scheduler instance of type 'IScheduler' or derived.</typeparam>
    /// <returns>Schedule type name.</returns>
    public static string GetScheduleType<T>()
        where T : class, IScheduler
    {
        var type = typeof(T);
        if (!_scheduleTypes.TryGetValue(type, out var val))
        {
            _scheduleTypes[type] = val = type.GetComponentNameFromAttribute<ScheduleTypeAttribute>(a => a.Name);
        }

        return val;
    }


    /// <summary>
    /// Retrieves task argument delegate name.
    /// </summary>
    /// <typeparam name="T">Task argument delegate type.</typeparam>
    /// <returns>Task argument delegate name.</returns>
    public static string GetTaskArgumentDelegate<T>()
        where T : class, ITaskArgumentsDelegate
    {
        return GetTaskArgumentDelegate(typeof(T));
    }

    /// <summary>
    /// Retrieves task argument delegate name.
    /// </summary>
    /// <param name="type">Task argument delegate type.</param>
    /// <returns>Task argument delegate name.</returns>
    public static string GetTaskArgumentDelegate(Type type)
    {
        if (!typeof(ITaskArgumentsDelegate).IsAssignableFrom(type))
        {
            throw new InvalidOperationException(type.GetFullName() + " does not implement ITaskArgumentDelegate");
        }

        if (!_argumentDelegates.TryGetValue(type, out var val))
        {
            _argumentDelegates[type] = val = type.GetComponentNameFromAttribute<TaskArgumentDelegateAttribute>(a => a.Name);
        }

        return val;
    }
}
