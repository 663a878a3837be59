using System;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.TaskFlows
{
    /// <summary>
    /// Something a task or a flow can be chained after.
    /// </summary>
    public interface IContinuable
    {
        IAwaitable ContinueWith<THandler>(object arguments, ContinuationOptions continuationOptions = ContinuationOptions.None, TaskOptions taskOptions = null)
            where THandler : class, IBackgroundTaskHandler;

        IAwaitable ContinueWith<THandler>(TaskArguments arguments, ContinuationOptions continuationOptions = ContinuationOptions.None, TaskOptions taskOptions = null)
            where THandler : class, IBackgroundTaskHandler;

        IAwaitable ContinueWithFlow(Action<ITaskFlow> taskFlowBuilder, ContinuationOptions continuationOptions = ContinuationOptions.None, TaskFlowOptions flowOptions = null);

        IAwaitable ContinueWithFlow(Action<ITaskFlow> taskFlowBuilder, object arguments, ContinuationOptions continuationOptions = ContinuationOptions.None, TaskFlowOptions flowOptions = null);

        IAwaitable ContinueWithFlow(Action<ITaskFlow> taskFlowBuilder, TaskArguments arguments, ContinuationOptions continuationOptions = ContinuationOptions.None, TaskFlowOptions flowOptions = null);
    }
}
