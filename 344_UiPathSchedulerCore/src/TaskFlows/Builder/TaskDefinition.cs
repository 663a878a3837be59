/*
 * Describes one task of a flow under construction. The constructor serializes the arguments and
 * records the task's position. The continuation methods hand this instance, as the awaited item,
 * to the owning TaskFlowDefinition. PersistFlowAsync later sets Id and calls Build to produce the
 * TTaskData entity. Until then Id is Guid.Empty, so awaiters that reference this task must not be
 * built earlier.
 */
using System;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Components;
using UiPath.Scheduler.Core.Serialization;

namespace UiPath.Scheduler.Core.TaskFlows.Builder
{
    /// <summary>
    /// Implementation for <see cref="ITaskDefinition"/>; builds the <see cref="ITaskDataInfo"/>
    /// </summary>
    internal class TaskDefinition<TTask, TTaskData, TAwaiter> : IAwaitable, IContinuable, ITaskDefinition
        where TTask : class, IBackgroundTaskInfo, new()
        where TTaskData : class, ITaskDataInfo, new()
        where TAwaiter : class, IAwaiterInfo, new()
    {
        /// <summary>
        /// Caches the serialized Options together with the instance it came from. It is filled
        /// lazily by the ITaskDefinition.Options getter.
        /// </summary>
        private CachedValue<string, TaskOptions> _cachedValue;

        public TaskDefinition(TaskFlowDefinition<TTask, TTaskData, TAwaiter> flow, TaskItemType taskType, string name, object arguments, TaskOptions options)
        {
            Flow = flow;
            TaskType = taskType;
            Name = name;
            // Arguments are serialized once here, so later changes to the passed object are not
            // stored.
            Arguments = SerializationHelper.Serialize(arguments);
            Options = options;

            // This is the count of tasks the flow held when this one was created. In a flow that
            // already has two tasks, this one gets 2.
            OrderId = flow.Tasks.Count;
        }

        public TaskFlowDefinition<TTask, TTaskData, TAwaiter> Flow { get; }

        public Guid Id { get; set; }

        public int OrderId { get; }

        public TaskItemType TaskType { get; }

        /// <summary>
        /// This is null when the flow has no options.
        /// </summary>
        public KeyValue TenantKey => Flow.FlowOptions?.TenantId;

        public string Name { get; }

        public string Arguments { get; }

        public TaskOptions Options { get; }

        /// <summary>
        /// This returns the serialized string rather than the object, reusing the cached form
        /// instead of serializing on every read.
        /// </summary>
        string ITaskDefinition.Options => CachedValue.Get(Options, s => new CachedValue<string, TaskOptions>(SerializationHelper.Serialize(s), s), ref _cachedValue).Value;

        /// <summary>
        /// Flow.Id stays default until PersistFlowAsync stores the flow, so an unpersisted flow
        /// reports null.
        /// </summary>
        Guid? ITaskDefinition.TaskFlowId => Flow.Id == default ? null : Flow.Id;

        /// <summary>
        /// A task definition is never reported as cancellation-requested.
        /// </summary>
        bool ITaskDefinition.IsCancellationRequested => false;

        /// <summary>
        /// This is optional and is passed unchanged to the entity in Build.
        /// </summary>
        public string Reference { get; set; }

        #region IContinuable
        /// <summary>
        /// Creates an <see cref="IAwaitable"/> instance to be triggered when this instance finishes
        /// </summary>
        public IAwaitable ContinueWith<THandler>(object arguments, ContinuationOptions continuationOptions = ContinuationOptions.None, TaskOptions taskOptions = null)
            where THandler : class, IBackgroundTaskHandler
        {
            return ContinueWith<THandler>(TaskArguments.ValueOf(arguments), continuationOptions, taskOptions);
        }

        /// <summary>
        /// Creates an <see cref="IAwaitable"/> instance to be triggered when this instance finishes
        /// </summary>
        public IAwaitable ContinueWith<THandler>(TaskArguments arguments, ContinuationOptions continuationOptions = ContinuationOptions.None, TaskOptions taskOptions = null)
            where THandler : class, IBackgroundTaskHandler
        {
            // This instance becomes the awaited item, so the continuation waits for this task.
            return Flow.AwaitableContinueWith<THandler>(this, arguments, continuationOptions, taskOptions);
        }

        public IAwaitable ContinueWithFlow(Action<ITaskFlow> taskFlowBuilder, ContinuationOptions continuationOptions = ContinuationOptions.None, TaskFlowOptions flowOptions = null)
        {
            // A bare null binds to the TaskArguments overload, being more specific than object, so
            // the flow receives null arguments as-is.
            return ContinueWithFlow(taskFlowBuilder, null, continuationOptions, flowOptions);
        }

        public IAwaitable ContinueWithFlow(Action<ITaskFlow> taskFlowBuilder, object arguments, ContinuationOptions continuationOptions = ContinuationOptions.None, TaskFlowOptions flowOptions = null)
        {
            return ContinueWithFlow(taskFlowBuilder, TaskArguments.ValueOf(arguments), continuationOptions, flowOptions);
        }

        public IAwaitable ContinueWithFlow(Action<ITaskFlow> taskFlowBuilder, TaskArguments arguments, ContinuationOptions continuationOptions = ContinuationOptions.None, TaskFlowOptions flowOptions = null)
        {
            return Flow.AwaitableContinueWithFlow(this, taskFlowBuilder, arguments, continuationOptions, flowOptions);
        }

        public IAwaitable SetAsFlowResult(ContinuationOptions continuationOptions = ContinuationOptions.None)
        {
            // PersistFlowAsync turns the flow's FlowResults entries into
            // SetFlowResultFromTaskResult awaiters that point at the flow's own id.
            return Flow.SetAwaitableAsFlowResult(this, continuationOptions);
        }
        #endregion

        #region IInternalBuilder<ITaskDataInfo>
        /// <summary>
        /// Creates an instance of the <see cref="ITaskDataInfo"/> entity
        /// </summary>
        internal ITaskDataInfo Build(KeyValue tenantKey, Guid taskFlowId, DateTime creationTime)
        {
            var taskData = new TTaskData();
            // PersistFlowAsync calls this with the flow's tenant, the store-issued flow id, and
            // one timestamp shared by the whole flow.
            taskData.Initialize(TaskType, Name, Arguments, Options, tenantKey, Reference, taskFlowId, creationTime);

            return taskData;
        }
        #endregion
    }
}
