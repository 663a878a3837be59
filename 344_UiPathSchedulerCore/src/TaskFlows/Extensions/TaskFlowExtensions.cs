using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.ComponentResolution;

namespace UiPath.Scheduler.Core.TaskFlows.Extensions
{
    /// <summary>
    /// Extension methods for <see cref="ITaskFlow"/>
    /// </summary>
    public static class TaskFlowExtensions
    {
        /// <summary>
        /// Continues with <see cref="IAwaitable"/> instance when <see cref="IAwaitable"/> array is fully completed
        /// </summary>
        /// <typeparam name="THandler"><see cref="IBackgroundTaskHandler"/></typeparam>
        /// <param name="taskFlow"></param>
        /// <param name="awaitables"></param>
        /// <param name="arguments"></param>
        /// <param name="continuationOptions"><see cref="ContinuationOptions"/></param>
        /// <param name="taskOptions"><see cref="TaskOptions"/></param>
        /// <returns><see cref="IAwaitable"/></returns>
        public static IAwaitable ContinueWhenAll<THandler>(this ITaskFlow taskFlow, IAwaitable[] awaitables, object arguments, ContinuationOptions continuationOptions = ContinuationOptions.None, TaskOptions taskOptions = null) where THandler : class, IBackgroundTaskHandler
        {
            // This only combines WhenAll with ContinueWith; the group checks that the array is not
            // null or empty when the continuation is added.
            return taskFlow.WhenAll(awaitables).ContinueWith<THandler>(arguments, continuationOptions, taskOptions);
        }

        /// <summary>
        /// Continues with <see cref="IAwaitable"/> instance when <see cref="IAwaitable"/> array is fully completed
        /// </summary>
        /// <typeparam name="THandler"><see cref="IBackgroundTaskHandler"/></typeparam>
        /// <param name="taskFlow"></param>
        /// <param name="awaitables"></param>
        /// <param name="arguments"></param>
        /// <param name="continuationOptions"><see cref="ContinuationOptions"/></param>
        /// <param name="taskOptions"><see cref="TaskOptions"/></param>
        /// <returns><see cref="IAwaitable"/></returns>
        public static IAwaitable ContinueWhenAll<THandler>(this ITaskFlow taskFlow, IAwaitable[] awaitables, TaskArguments arguments, ContinuationOptions continuationOptions = ContinuationOptions.None, TaskOptions taskOptions = null) where THandler : class, IBackgroundTaskHandler
        {
            // Same as the overload above, but TaskArguments can carry an argument delegate that is
            // registered on the group's continuation awaiter.
            return taskFlow.WhenAll(awaitables).ContinueWith<THandler>(arguments, continuationOptions, taskOptions);
        }

        /// <summary>
        /// Continues with <see cref="IAwaitable"/> Task instance when first <see cref="IAwaitable"/> within the given array is completed
        /// </summary>
        /// <typeparam name="THandler"><see cref="IBackgroundTaskHandler"/></typeparam>
        /// <param name="taskFlow"></param>
        /// <param name="awaitables"></param>
        /// <param name="arguments"></param>
        /// <param name="continuationOptions"><see cref="ContinuationOptions"/></param>
        /// <param name="taskOptions"><see cref="TaskOptions"/></param>
        /// <returns><see cref="IAwaitable"/></returns>
        public static IAwaitable ContinueWhenAny<THandler>(this ITaskFlow taskFlow, IAwaitable[] awaitables, object arguments, ContinuationOptions continuationOptions = ContinuationOptions.None, TaskOptions taskOptions = null) where THandler : class, IBackgroundTaskHandler
        {
            // The continuation becomes eligible as soon as any awaitable in the array is ready or
            // completed.
            return taskFlow.WhenAny(awaitables).ContinueWith<THandler>(arguments, continuationOptions, taskOptions);
        }

        /// <summary>
        /// Continues with <see cref="IAwaitable"/> Task instance when first <see cref="IAwaitable"/> within the given array is completed
        /// </summary>
        /// <typeparam name="THandler"><see cref="IBackgroundTaskHandler"/></typeparam>
        /// <typeparam name="TArgumentDelegate"><see cref="ITaskArgumentDelegate"/></typeparam>
        /// <param name="taskFlow"></param>
        /// <param name="awaitables"></param>
        /// <param name="arguments"></param>
        /// <param name="continuationOptions"><see cref="ContinuationOptions"/></param>
        /// <param name="taskOptions"><see cref="TaskOptions"/></param>
        /// <returns><see cref="IAwaitable"/></returns>
        public static IAwaitable ContinueWhenAny<THandler, TArgumentDelegate>(this ITaskFlow taskFlow, IAwaitable[] awaitables, TaskArguments arguments, ContinuationOptions continuationOptions = ContinuationOptions.None, TaskOptions taskOptions = null) where THandler : class, IBackgroundTaskHandler
        {
            // TArgumentDelegate is not used in the body; the delegate comes only from the
            // arguments.
            return taskFlow.WhenAny(awaitables).ContinueWith<THandler>(arguments, continuationOptions, taskOptions);
        }
    }
}
