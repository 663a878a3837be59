using System;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.TaskFlows
{
    /// <summary>
    /// A flow being built: the tasks and nested flows it starts with, and the groups its
    /// continuations wait for.
    /// </summary>
    public interface ITaskFlow : IAwaitable, IContinuable
    {
        IAwaitable Run<THandler>(object arguments, TaskOptions options = null)
            where THandler : class, IBackgroundTaskHandler;

        IAwaitable Run<THandler>(TaskArguments arguments, TaskOptions options = null)
            where THandler : class, IBackgroundTaskHandler;

        IContinuable WhenAll(params IAwaitable[] awaitables);

        IContinuable WhenAny(params IAwaitable[] awaitables);

        IAwaitable RunFlow(Action<ITaskFlow> taskFlowBuilder, TaskFlowOptions flowOptions = null);

        IAwaitable RunFlow(Action<ITaskFlow> taskFlowBuilder, object arguments, TaskFlowOptions flowOptions = null);

        IAwaitable RunFlow(Action<ITaskFlow> taskFlowBuilder, TaskArguments arguments, TaskFlowOptions flowOptions = null);
    }
}
