/*
 * Process-wide cache of handler resolutions keyed by handler type string. The first implementation
 * type stored for a key wins, and later calls with another type get the cached entry.
 */
using UiPath.Scheduler.Core.BackgroundTasks;
using System;
using System.Collections.Concurrent;

namespace UiPath.Scheduler.Core.ComponentResolution;

public static class HandlerResolutionCache
{
    internal static ConcurrentDictionary<string, IBackgroundTaskHandlerResolution> Items { get; } = new ConcurrentDictionary<string, IBackgroundTaskHandlerResolution>();

    public static IBackgroundTaskHandlerResolution GetOrAdd(string handlerType, Type handlerImplType)
    {
        return Items.GetOrAdd(handlerType, _ht => new BackgroundTaskHandlerResolution(_ht, handlerImplType));
    }
}
