using System.Collections.Concurrent;
using UiPath.Scheduler.Core.TaskFlows;

namespace UiPath.Scheduler.Core.ComponentResolution;

/// <summary>
/// Process-wide and never cleared, so each name keeps the first type resolved for it.
/// </summary>
public static class TaskArgumentDelegateResolutionCache
{
    /// <summary>
    /// Global cache of the task-argument-delegate type resolutions.
    /// </summary>
    internal static ConcurrentDictionary<string, ITaskArgumentDelegateResolution> Items { get; } = new();

    /// <summary>
    /// "Resolves" the <paramref name="taskArgumentDelegateType"/> and populates the <see cref="Items"/> cache with it.
    /// 
    /// No persistent operation actually occurs here. Subsequent request for delegate types will retrieve the resolution and perform the required steps automatically.
    /// </summary>
    /// <param name="name"></param>
    /// <param name="taskArgumentDelegateType">the task argument delegate type</param>
    /// <returns>the resolution entry in the cache</returns>
    public static ITaskArgumentDelegateResolution GetOrAdd(string name, Type taskArgumentDelegateType)
        => Items.GetOrAdd(
            name,
            _n => new TaskArgumentDelegateResolution(_n, taskArgumentDelegateType));
}
