/*
 * Holds one awaiter of a flow being defined: its options, the awaited item, and the continuation
 * target. Build turns these into a TAwaiter entity at persistence time. The continuation is either
 * a task or flow definition, whose Id is read only when needed because it is assigned on
 * persistence, or a Guid already known, such as a flow id for flow results.
 */
using System;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.TaskFlows.Extensions;

namespace UiPath.Scheduler.Core.TaskFlows.Builder
{
    /// <summary>
    /// Definition of an awaiter within a task flow
    /// </summary>
    internal class TaskAwaiterDefinition<TTask, TTaskData, TAwaiter> : ITaskAwaiterDefinition
        where TTask : class, IBackgroundTaskInfo, new()
        where TTaskData : class, ITaskDataInfo, new()
        where TAwaiter : class, IAwaiterInfo, new()
    {
        /// <summary>
        /// At most one of these two fields is set, depending on the constructor used. When neither
        /// is set, ContinuationTaskId is null.
        /// </summary>
        private readonly Guid? _continuationTaskId;
        private readonly ITaskDefinition _continuationTask;

        public TaskAwaiterDefinition(IAwaitable awaitable, AwaiterOptions options, ITaskDefinition continuationTask) : this(awaitable, options)
        {
            _continuationTask = continuationTask;
        }

        public TaskAwaiterDefinition(IAwaitable awaitable, AwaiterOptions options, Guid continuationTaskId) : this(awaitable, options)
        {
            _continuationTaskId = continuationTaskId;
        }

        public TaskAwaiterDefinition(IAwaitable awaitable, AwaiterOptions options)
        {
            Awaitable = awaitable;
            Options = options;
        }

        /// <summary>
        /// This is assigned by PersistFlowAsync from the id returned by CreateAwaiterAsync.
        /// </summary>
        public Guid Id { get; set; }

        public IAwaitable Awaitable { get; }

        public AwaiterOptions Options { get; }

        /// <summary>
        /// The definition's Id is read at call time, so it holds the real id only after
        /// PersistFlowAsync stored that task. Before then it is Guid.Empty.
        /// </summary>
        public Guid? ContinuationTaskId => _continuationTaskId ?? _continuationTask?.Id;

        #region ITaskAwaiterDefinition
        /// <summary>
        /// These members read Options live, so edits made to Options during persistence are seen
        /// here.
        /// </summary>
        AwaiterType ITaskAwaiterDefinition.AwaiterType => Options.AwaiterType;

        string ITaskAwaiterDefinition.TaskArgumentDelegateType => Options.TaskArgumentDelegateType;
        string ITaskAwaiterDefinition.TaskArgumentDelegateParams => Options.TaskArgumentDelegateParams;
        Guid ITaskAwaiterDefinition.TaskFlowId => Options.TaskFlowId;
        #endregion

        #region IInternalBuilder<IAwaiterInfo>
        /// <summary>
        /// Creates an instance of the <typeparamref name="TAwaiter"/> entity
        /// </summary>
        public IAwaiterInfo Build(DateTime creationTime)
        {
            var awaiter = new TAwaiter();
            awaiter.Initialize(Options, creationTime);
            // Group member awaiters have no continuation, so the continuation id is left unset.
            if (ContinuationTaskId.HasValue)
            {
                awaiter.SetContinuationTaskId(ContinuationTaskId.Value);
            }
            return awaiter;
        }
        #endregion
    }
}
