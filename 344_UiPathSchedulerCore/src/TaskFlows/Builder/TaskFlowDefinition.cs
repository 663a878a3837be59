/*
 * Builds one task flow as a graph, recording its tasks, awaiters, initializers and flow results in
 * lists. Adding tasks or awaiters is allowed only while this flow is on top of the builder's
 * FlowsStack. Child flows come from Builder.BuildNewFlow with this flow as parent. ContinueWith,
 * ContinueWithFlow and SetAsFlowResult called on a flow add their entries to the parent flow,
 * because a flow awaited as a unit is wired up by the flow that contains it.
 * GetFlowInitializerList turns the recorded initializers into continuation-info objects whose type
 * is closed over the tenant key type of TTaskData.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Components;
using UiPath.Scheduler.Core.ComponentResolution;
using UiPath.Scheduler.Core.Extensions;
using UiPath.Scheduler.Core.Serialization;
using UiPath.Scheduler.Core.TaskFlows.Extensions;
using UiPath.Scheduler.Core.TaskFlows.Model;

namespace UiPath.Scheduler.Core.TaskFlows.Builder
{
    internal class TaskFlowDefinition<TTask, TTaskData, TAwaiter>
        : ITaskFlow, ITaskDefinition
        where TTask : class, IBackgroundTaskInfo, new()
        where TTaskData : class, ITaskDataInfo, new()
        where TAwaiter : class, IAwaiterInfo, new()
    {
        /// <summary>
        /// Null for a root flow. In that case GetParentFlow throws, so continuations and flow
        /// results cannot be attached to a root flow.
        /// </summary>
        private readonly TaskFlowDefinition<TTask, TTaskData, TAwaiter> _parentFlow;
        /// <summary>
        /// Holds the serialized form of FlowOptions for ITaskDefinition.Options, so the options are
        /// not serialized on every read.
        /// </summary>
        private CachedValue<string, TaskFlowOptions> _cachedValue;
        /// <summary>
        /// This is the generic argument of the first ITaskDataInfo&lt;&gt; interface that TTaskData
        /// implements; the constructor's [0] index requires at least one such interface.
        /// </summary>
        private readonly Type _tenantKeyType;
        /// <summary>
        /// TaskContinuationInfo&lt;&gt; closed over the tenant key type; GetFlowInitializerList
        /// creates its instances with Activator.
        /// </summary>
        private readonly Type _continuationTypeInfoType;

        public TaskFlowDefinition(
            TaskFlowBuilder<TTask, TTaskData, TAwaiter> builder,
            object arguments,
            TaskFlowOptions flowOptions,
            TaskFlowDefinition<TTask, TTaskData, TAwaiter> parentFlow)
        {
            if (parentFlow != null)
            {
                // A missing FlowOptions on either side counts as a null TenantId. For example, a
                // child with a tenant inside a parent without options fails this != comparison and
                // throws.
                var parentFlowTenantId = parentFlow.FlowOptions?.TenantId;
                var flowTenantId = flowOptions?.TenantId;
                if (parentFlowTenantId != flowTenantId)
                {
                    const string msg = "Nested flows must use the same tenancy scoping as parent flows";
                    throw new InvalidOperationException(msg);
                }
            }

            this.Builder = builder;
            // Arguments are kept as a serialized string taken at construction, not as the live
            // object.
            this.Arguments = SerializationHelper.Serialize(arguments);
            this.FlowOptions = flowOptions;

            this._parentFlow = parentFlow;

            this._tenantKeyType = typeof(TTaskData).GetMatchingGenericInterfaces(typeof(ITaskDataInfo<>))[0].GetGenericArguments()[0];
            this._continuationTypeInfoType = typeof(TaskContinuationInfo<>).MakeGenericType(this._tenantKeyType);
        }

        public Guid Id { get; set; }

        public List<TaskDefinition<TTask, TTaskData, TAwaiter>> Tasks { get; } = new List<TaskDefinition<TTask, TTaskData, TAwaiter>>();

        public List<TaskAwaiterDefinition<TTask, TTaskData, TAwaiter>> Awaiters { get; } = new List<TaskAwaiterDefinition<TTask, TTaskData, TAwaiter>>();

        public List<(ITaskDefinition task, ITaskAwaiterDefinition awaiter)> Initializers { get; } = new List<(ITaskDefinition task, ITaskAwaiterDefinition awaiter)>();

        public List<(IAwaitable awaitable, ContinuationOptions options)> FlowResults { get; } = new List<(IAwaitable awaitable, ContinuationOptions options)>();

        #region ITaskFlow members

        public TaskItemType TaskType => TaskItemType.TaskFlow;

        public KeyValue TenantKey => this.FlowOptions?.TenantId;

        public string Name => this.FlowOptions?.Name;

        public string Arguments { get; }

        /// <summary>
        /// Computed on first read through CachedValue.Get, which stores the serialized options in
        /// _cachedValue along with the FlowOptions they came from.
        /// </summary>
        string ITaskDefinition.Options => CachedValue.Get(this.FlowOptions, s => new CachedValue<string, TaskFlowOptions>(SerializationHelper.Serialize(s), s), ref this._cachedValue).Value;

        /// <summary>
        /// An unset (default) Guid is reported as no flow id.
        /// </summary>
        Guid? ITaskDefinition.TaskFlowId => (this.Id != default) ? this.Id : null;

        bool ITaskDefinition.IsCancellationRequested => false;

        #endregion

        public TaskFlowOptions FlowOptions { get; }

        public TaskFlowBuilder<TTask, TTaskData, TAwaiter> Builder { get; }

        public IBackgroundTaskServices Services => this.Builder.Services;

        public IBackgroundTaskQueueConfig QueueConfig => this.Builder.QueueConfig;

        /// <summary>
        /// True when this flow has no tasks or initializers.
        /// </summary>
        public bool IsEmpty => this.Tasks.Count == 0 && this.Initializers.Count == 0;

        /// <summary>
        /// Compares references with the top of the builder's stack; an empty stack means no flow is
        /// current.
        /// </summary>
        public bool IsCurrent => this.Builder.FlowsStack.Count > 0 && this.Builder.FlowsStack.Peek() == this;

        public IAwaitable Run<THandler>(
            object arguments,
            TaskOptions options = null)
            where THandler : class, IBackgroundTaskHandler
        {
            return this.Run<THandler>(TaskArguments.ValueOf(arguments), options);
        }

        public IAwaitable Run<THandler>(
            TaskArguments arguments,
            TaskOptions options = null)
            where THandler : class, IBackgroundTaskHandler
        {
            // Adds the task and a FlowInitializer awaiter for it, so the task becomes one of the
            // flow's starting points.
            return this.AddInitializerTask<THandler>(arguments, options);
        }

        public IContinuable WhenAll(params IAwaitable[] awaitables)
        {
            // The group keeps this flow and the awaitables, so its own continuations can be
            // attached later.
            return new AwaitableGroup<TTask, TTaskData, TAwaiter>(this, awaitables, AwaiterType.WhenAll);
        }

        public IContinuable WhenAny(params IAwaitable[] awaitables)
        {
            return new AwaitableGroup<TTask, TTaskData, TAwaiter>(this, awaitables, AwaiterType.WhenAny);
        }

        public IAwaitable RunFlow(Action<ITaskFlow> taskFlowBuilder, TaskFlowOptions flowOptions = null)
        {
            return this.RunFlow(taskFlowBuilder, arguments: null, flowOptions);
        }

        public IAwaitable RunFlow(Action<ITaskFlow> taskFlowBuilder, object arguments, TaskFlowOptions flowOptions = null)
        {
            return this.RunFlow(taskFlowBuilder, TaskArguments.ValueOf(arguments), flowOptions);
        }

        public IAwaitable RunFlow(Action<ITaskFlow> taskFlowBuilder, TaskArguments arguments, TaskFlowOptions flowOptions = null)
        {
            // Null arguments become TaskArguments.Null, so ArgumentValue can be read safely below.
            arguments ??= TaskArguments.Null;

            if (!this.IsCurrent)
            {
                throw new InvalidOperationException("Adding initializers on non-active taskFlow is not permitted");
            }

            // AddInitializer checks IsCurrent again, so this flow must be back on top of
            // FlowsStack when BuildNewFlow returns.
            var childFlow = this.Builder.BuildNewFlow(taskFlowBuilder, arguments.ArgumentValue, flowOptions, parentFlow: this);

            this.AddInitializer(childFlow, arguments);

            return childFlow;
        }

        public IAwaitable ContinueWith<THandler>(object arguments, ContinuationOptions continuationOptions = ContinuationOptions.None, TaskOptions taskOptions = null)
            where THandler : class, IBackgroundTaskHandler
        {
            return this.ContinueWith<THandler>(TaskArguments.ValueOf(arguments), continuationOptions, taskOptions);
        }

        public IAwaitable ContinueWith<THandler>(TaskArguments arguments, ContinuationOptions continuationOptions = ContinuationOptions.None, TaskOptions taskOptions = null)
            where THandler : class, IBackgroundTaskHandler
        {
            // The continuation is recorded in the parent flow, with this flow as the awaitable.
            // For a root flow, GetParentFlow throws first.
            return this.GetParentFlow()
                .AwaitableContinueWith<THandler>(this, arguments, continuationOptions, taskOptions);
        }

        public IAwaitable ContinueWithFlow(Action<ITaskFlow> taskFlowBuilder, ContinuationOptions continuationOptions = ContinuationOptions.None, TaskFlowOptions flowOptions = null)
        {
            return this.ContinueWithFlow(taskFlowBuilder, arguments: null, continuationOptions, flowOptions);
        }

        public IAwaitable ContinueWithFlow(Action<ITaskFlow> taskFlowBuilder, object arguments, ContinuationOptions continuationOptions = ContinuationOptions.None, TaskFlowOptions flowOptions = null)
        {
            return this.ContinueWithFlow(taskFlowBuilder, TaskArguments.ValueOf(arguments), continuationOptions, flowOptions);
        }

        public IAwaitable ContinueWithFlow(Action<ITaskFlow> taskFlowBuilder, TaskArguments arguments, ContinuationOptions continuationOptions = ContinuationOptions.None, TaskFlowOptions flowOptions = null)
        {
            return this.GetParentFlow()
                .AwaitableContinueWithFlow(this, taskFlowBuilder, arguments, continuationOptions, flowOptions);
        }

        public IAwaitable SetAsFlowResult(ContinuationOptions continuationOptions = ContinuationOptions.None)
        {
            // Only the parent's FlowResults list changes; this flow is returned as is.
            return this.GetParentFlow()
                .SetAwaitableAsFlowResult(this, continuationOptions);
        }

        internal IAwaitable AwaitableContinueWith<THandler>(
            IAwaitable awaitable,
            TaskArguments arguments,
            ContinuationOptions continuationOptions = ContinuationOptions.None,
            TaskOptions taskOptions = null)
            where THandler : class, IBackgroundTaskHandler
        {
            arguments ??= TaskArguments.Null;

            // AddTask performs the IsCurrent check, so a flow that is not current throws before
            // any awaiter is added.
            var task = this.AddTask<THandler>(arguments.ArgumentValue, taskOptions);

            // The kind of the awaited item decides the awaiter type; the arguments are also
            // attached to the awaiter through the task argument delegate factory.
            var awaiterType = GetAwaiterTypeFor(awaitable);
            var awaiterOptions = new AwaiterOptions() { AwaiterType = awaiterType, ContinuationOptions = continuationOptions }
                .WithArguments(arguments, this.Services.TaskArgumentDelegateFactory);

            AddAwaiterWithContinuationTask(awaiterOptions, awaitable, task);

            return task;
        }

        internal IAwaitable AwaitableContinueWithFlow(
            IAwaitable awaitable,
            Action<ITaskFlow> taskFlowBuilder,
            TaskArguments arguments,
            ContinuationOptions continuationOptions = ContinuationOptions.None,
            TaskFlowOptions flowOptions = null)
        {
            arguments ??= TaskArguments.Null;
            // Unlike AwaitableContinueWith, the child flow is built before any IsCurrent check;
            // the check happens in AddAwaiterWithContinuationTask afterwards.
            var childFlow = this.Builder.BuildNewFlow(taskFlowBuilder, arguments.ArgumentValue, flowOptions, parentFlow: this);

            var awaiterType = GetAwaiterTypeFor(awaitable);
            var awaiterOptions = new AwaiterOptions() { AwaiterType = awaiterType, ContinuationOptions = continuationOptions }
                .WithArguments(arguments, this.Services.TaskArgumentDelegateFactory);

            AddAwaiterWithContinuationTask(awaiterOptions, awaitable, childFlow);

            return childFlow;
        }

        internal TaskDefinition<TTask, TTaskData, TAwaiter> AddTask<THandler>(object arguments, TaskOptions options)
            where THandler : class, IBackgroundTaskHandler
        {
            if (!this.IsCurrent)
            {
                throw new InvalidOperationException("Adding tasks on non-active taskFlow is not permitted");
            }

            // The handler name depends on the queue name, and it is looked up in HandlerFactory
            // before anything is added. If that lookup throws, Tasks stays unchanged.
            var handlerTypeName = ComponentNameManager.GetHandlerType<THandler>(this.QueueConfig.QueueName);
            this.Services.HandlerFactory.GetHandlerRegisteredType(new ComponentResolutionArgs(handlerTypeName, null), true);

            var task = new TaskDefinition<TTask, TTaskData, TAwaiter>(this, TaskItemType.Task, handlerTypeName, arguments, options);
            this.Tasks.Add(task);

            return task;
        }

        /// <summary>
        /// Null arguments become TaskArguments.Null. The whole TaskArguments goes to the
        /// initializer awaiter, while the task itself gets only ArgumentValue.
        /// </summary>
        internal TaskDefinition<TTask, TTaskData, TAwaiter> AddInitializerTask<THandler>(TaskArguments arguments, TaskOptions options)
            where THandler : class, IBackgroundTaskHandler
        {
            arguments ??= TaskArguments.Null;

            var task = this.AddTask<THandler>(arguments.ArgumentValue, options);
            this.AddInitializer(task, arguments);

            return task;
        }

        internal TaskAwaiterDefinition<TTask, TTaskData, TAwaiter> AddAwaiterWithContinuationTask(
            AwaiterOptions options,
            IAwaitable awaitable = null,
            ITaskDefinition continuationTask = null)
        {
            if (!this.IsCurrent)
            {
                throw new InvalidOperationException("Adding awaiters on non-active taskFlow is not permitted");
            }

            // Both the awaitable and the continuation may be null. Initializers, for example, pass
            // only a continuation.
            var awaiter = new TaskAwaiterDefinition<TTask, TTaskData, TAwaiter>(awaitable, options, continuationTask);
            this.Awaiters.Add(awaiter);

            return awaiter;
        }

        internal TaskAwaiterDefinition<TTask, TTaskData, TAwaiter> AddAwaiterWithContinuationTaskId(AwaiterOptions options, IAwaitable awaitable, Guid continuationTaskId)
        {
            // Awaiters that set the flow result from a task result are allowed even when this flow
            // is not current; every other type requires IsCurrent.
            if (!this.IsCurrent && options.AwaiterType != AwaiterType.SetFlowResultFromTaskResult)
            {
                throw new InvalidOperationException("Adding awaiters on non-active taskFlow is not permitted");
            }

            var awaiter = new TaskAwaiterDefinition<TTask, TTaskData, TAwaiter>(awaitable, options, continuationTaskId);
            this.Awaiters.Add(awaiter);

            return awaiter;
        }

        internal void AddInitializer(ITaskDefinition task, TaskArguments arguments)
        {
            arguments ??= TaskArguments.Null;

            // No awaitable is given, so the FlowInitializer awaiter has nothing to wait on and
            // only names the task or child flow to start.
            var awaiter = this.AddAwaiterWithContinuationTask(
                new AwaiterOptions() { AwaiterType = AwaiterType.FlowInitializer }.WithArguments(arguments, this.Services.TaskArgumentDelegateFactory),
                continuationTask: task);

            // The task and its awaiter are stored as a pair, because GetFlowInitializerList builds
            // each info from both.
            this.Initializers.Add((task, awaiter));
        }

        internal IAwaitable SetAwaitableAsFlowResult(IAwaitable awaitable, ContinuationOptions continuationOptions)
        {
            // There is no IsCurrent check here. The awaitable is returned unchanged so calls can
            // be chained.
            this.FlowResults.Add((awaitable, continuationOptions));

            return awaitable;
        }

        private static AwaiterType GetAwaiterTypeFor(IAwaitable awaitable)
        {
            // Only TaskFlow maps to a flow awaiter; Task and any other item type map to
            // AwaiterType.Task.
            return awaitable.TaskType switch
            {
                TaskItemType.Task => AwaiterType.Task,
                TaskItemType.TaskFlow => AwaiterType.TaskFlow,
                _ => AwaiterType.Task
            };
        }

        public TaskFlowDefinition<TTask, TTaskData, TAwaiter> GetParentFlow(bool throwNotSet = true)
        {
            var parentFlow = this._parentFlow;
            // With throwNotSet false, a missing parent gives null instead of an exception.
            return parentFlow ?? (!throwNotSet ? null : throw new InvalidOperationException("Operation is not supported. ParentFlow is not set."));
        }

        public IList<ITaskContinuationInfo> GetFlowInitializerList()
        {
            // Builds one info per initializer, in the order they were added.
            var result = new List<ITaskContinuationInfo>(capacity: this.Initializers.Count);
            foreach (var (task, awaiter) in this.Initializers)
            {
                // A new instance is created per initializer, and BuildFrom fills it from the task
                // and its awaiter.
                var initializerInfo = Activator.CreateInstance(this._continuationTypeInfoType) as ITaskContinuationInfo;
                initializerInfo.BuildFrom(task, awaiter);

                result.Add(initializerInfo);
            }

            return result;
        }
    }
}
