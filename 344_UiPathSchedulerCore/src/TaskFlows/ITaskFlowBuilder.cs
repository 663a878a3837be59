/*
 * Declares how a task flow is assembled as a graph: Run starts a root handler, and each
 * ContinueWith, ContinueWhenAll or ContinueWhenAny call attaches a handler after one or several
 * earlier awaitables. Every method returns an IAwaitable, so a returned value can be passed into
 * later calls to chain steps. The TArgumentDelegate overloads take parameters for an
 * ITaskArgumentsDelegate type in place of the handler's own arguments.
 */
namespace UiPath.Scheduler.Core.TaskFlows
{
    public interface ITaskFlowBuilder
    {
        /// <summary>
        /// Options default to null, and the returned awaitable is what later steps attach to.
        /// </summary>
        IAwaitable Run<THandler>(object arguments, BackgroundTasks.TaskOptions options = null)
            where THandler : class, BackgroundTasks.IBackgroundTaskHandler;

        IAwaitable ContinueWith<THandler>(IAwaitable awaitable, object arguments, ContinuationOptions continuationOptions = ContinuationOptions.None, BackgroundTasks.TaskOptions taskOptions = null)
            where THandler : class, BackgroundTasks.IBackgroundTaskHandler;

        IAwaitable ContinueWith<THandler, TArgumentDelegate>(IAwaitable awaitable, object argumentDelegateParameters, ContinuationOptions continuationOptions = ContinuationOptions.None, BackgroundTasks.TaskOptions taskOptions = null)
            where THandler : class, BackgroundTasks.IBackgroundTaskHandler
            where TArgumentDelegate : class, ITaskArgumentsDelegate;

        /// <summary>
        /// Takes an array of awaitables, where ContinueWith takes a single one; the All and Any
        /// variants share the same signatures and differ only in name.
        /// </summary>
        IAwaitable ContinueWhenAll<THandler>(IAwaitable[] awaitables, object args, ContinuationOptions continuationOptions = ContinuationOptions.None, BackgroundTasks.TaskOptions taskOptions = null)
            where THandler : class, BackgroundTasks.IBackgroundTaskHandler;

        IAwaitable ContinueWhenAll<THandler, TArgumentDelegate>(IAwaitable[] awaitables, object argumentDelegateParameters, ContinuationOptions continuationOptions = ContinuationOptions.None, BackgroundTasks.TaskOptions taskOptions = null)
            where THandler : class, BackgroundTasks.IBackgroundTaskHandler
            where TArgumentDelegate : class, ITaskArgumentsDelegate;

        IAwaitable ContinueWhenAny<THandler>(IAwaitable[] awaitables, object args, ContinuationOptions continuationOptions = ContinuationOptions.None, BackgroundTasks.TaskOptions taskOptions = null)
            where THandler : class, BackgroundTasks.IBackgroundTaskHandler;

        IAwaitable ContinueWhenAny<THandler, TArgumentDelegate>(IAwaitable[] awaitables, object argumentDelegateParameters, ContinuationOptions continuationOptions = ContinuationOptions.None, BackgroundTasks.TaskOptions taskOptions = null)
            where THandler : class, BackgroundTasks.IBackgroundTaskHandler
            where TArgumentDelegate : class, ITaskArgumentsDelegate;
    }
}
