/*
 * Attaches one continuation, either a task or a nested flow, to a set of awaitables. It is
 * triggered according to the group's AwaiterType. Each continuation method first normalizes
 * arguments, then adds the continuation to the owning flow definition, and then calls
 * AddGroupContinuation to register awaiters. That registers one awaiter per member and one awaiter
 * that waits on the group and starts the continuation. The group id created here is a placeholder
 * that TaskFlowBuilder.PersistFlowAsync replaces with a store-issued id when the flow is written.
 */
using System;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.TaskFlows.Extensions;

namespace UiPath.Scheduler.Core.TaskFlows.Builder
{
    internal class AwaitableGroup<TTask, TTaskData, TAwaiter> : IAwaitableGroup, IContinuable
        where TTask : class, IBackgroundTaskInfo, new()
        where TTaskData : class, ITaskDataInfo, new()
        where TAwaiter : class, IAwaiterInfo, new()
    {
        /// <summary>
        /// Nothing is validated here; a null or empty awaitables array is only rejected once a
        /// continuation is added.
        /// </summary>
        public AwaitableGroup(TaskFlowDefinition<TTask, TTaskData, TAwaiter> flow, IAwaitable[] awaitables, AwaiterType awaiterType)
        {
            Flow = flow;
            Awaitables = awaitables;
            AwaiterType = awaiterType;
        }

        public TaskFlowDefinition<TTask, TTaskData, TAwaiter> Flow { get; }

        public IAwaitable[] Awaitables { get; }

        public AwaiterType AwaiterType { get; }

        public IAwaitable ContinueWith<THandler>(object arguments, ContinuationOptions continuationOptions = ContinuationOptions.None, TaskOptions taskOptions = null)
            where THandler : class, IBackgroundTaskHandler
        {
            return ContinueWith<THandler>(TaskArguments.ValueOf(arguments), continuationOptions, taskOptions);
        }

        public IAwaitable ContinueWith<THandler>(TaskArguments arguments, ContinuationOptions continuationOptions = ContinuationOptions.None, TaskOptions taskOptions = null)
            where THandler : class, IBackgroundTaskHandler
        {
            // This check runs before anything is added to Flow, so a rejected call leaves the flow
            // definition unchanged.
            if (Awaitables == null || Awaitables.Length == 0) throw new ArgumentException($"AddGroupContinuation: awaitables list must not be null or empty");
            // Null is replaced so that ArgumentValue here and WithArguments later never
            // dereference null.
            if (arguments == null) arguments = TaskArguments.Null;

            var task = Flow.AddTask<THandler>(arguments.ArgumentValue, taskOptions);
            AddGroupContinuation(task, arguments, continuationOptions);

            return task;
        }

        public IAwaitable ContinueWithFlow(Action<ITaskFlow> taskFlowBuilder, ContinuationOptions continuationOptions = ContinuationOptions.None, TaskFlowOptions flowOptions = null)
        {
            // A bare null binds to the TaskArguments overload, which is more specific than object,
            // so it reaches the null replacement there.
            return ContinueWithFlow(taskFlowBuilder, null, continuationOptions, flowOptions);
        }

        public IAwaitable ContinueWithFlow(Action<ITaskFlow> taskFlowBuilder, object arguments, ContinuationOptions continuationOptions = ContinuationOptions.None, TaskFlowOptions flowOptions = null)
        {
            return ContinueWithFlow(taskFlowBuilder, TaskArguments.ValueOf(arguments), continuationOptions, flowOptions);
        }

        public IAwaitable ContinueWithFlow(Action<ITaskFlow> taskFlowBuilder, TaskArguments arguments, ContinuationOptions continuationOptions = ContinuationOptions.None, TaskFlowOptions flowOptions = null)
        {
            if (Awaitables == null || Awaitables.Length == 0) throw new ArgumentException($"AddGroupContinuation: awaitables list must not be null or empty");
            if (arguments == null) arguments = TaskArguments.Null;

            // Passing Flow as parent keeps MainFlow unchanged. BuildNewFlow runs the builder
            // immediately and lists the nested flow before its parent, so the nested flow is
            // persisted and gets its Id before this flow's awaiters are built.
            var taskFlow = Flow.Builder.BuildNewFlow(taskFlowBuilder, arguments.ArgumentValue, flowOptions, Flow);
            AddGroupContinuation(taskFlow, arguments, continuationOptions);

            return taskFlow;
        }

        private void AddGroupContinuation(ITaskDefinition continuationTask, TaskArguments arguments, ContinuationOptions continuationOptions)
        {
            // This is a temporary id. PersistFlowAsync maps it to a new one and rewrites every
            // GroupId and AwaitedId equal to it.
            Guid groupId = Guid.NewGuid();

            // add group awaiters - one for each awaited task, all sharing the group id
            foreach (var awaitable in Awaitables)
            {
                // Member awaiters carry no AwaitedId. PersistFlowAsync fills it from awaitable.Id
                // once the awaited item is stored.
                var groupAwaiter = new AwaiterOptions
                {
                    GroupId = groupId,
                    AwaiterType = AwaiterType,
                    ContinuationOptions = continuationOptions
                };
                // No continuation task is given, so a member only reports its status into the
                // group.
                Flow.AddAwaiterWithContinuationTask(groupAwaiter, awaitable, null);
            }

            // add group continuation awaiter - will be one to awaiting the continuation task
            var continuationGroupAwaiter = new AwaiterOptions
            {
                AwaitedId = groupId,
                GroupId = groupId,
                AwaiterType = AwaiterType,
                ContinuationOptions = continuationOptions
            }.WithArguments(arguments, Flow.Services.TaskArgumentDelegateFactory);

            // The awaitable is null, so at persistence AwaitedId stays the group id and is then
            // remapped with it. Only this awaiter carries the argument delegate.
            Flow.AddAwaiterWithContinuationTask(continuationGroupAwaiter, null, continuationTask);
        }

    }
}
