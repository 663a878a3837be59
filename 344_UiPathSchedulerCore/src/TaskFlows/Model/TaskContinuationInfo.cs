/*
 * Combined view of a continuation task and the awaiter that leads to it. BuildFrom copies the
 * task's identity, name, arguments, options and cancellation flag from its definition. From the
 * awaiter it copies the id, the type, the argument delegate and the flow id.
 */
using System;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.TaskFlows.Model
{
    public class TaskContinuationInfo<TTenantKey> : ITaskContinuationInfo<TTenantKey>
    {
        /// <summary>
        /// Backing field handed by reference to KeyValue.Get each time TenantKey is read.
        /// </summary>
        private KeyValue _tenantKey;
        
        public Guid Id { get; set; }
        
        public TTenantKey TenantId { get; set; }

        /// <inheritdoc cref="ITaskDefinition.TenantKey" />
        public virtual KeyValue TenantKey => KeyValue.Get(TenantId, ref _tenantKey);
        
        public TaskItemType TaskType { get; set; }

        public string Name { get; set; }

        public string Arguments { get; set; }

        public string Options { get; set; }

        public bool IsCancellationRequested { get; set; }

        /// <inheritdoc cref="ITaskContinuationInfo.AwaiterId"/>
        public Guid AwaiterId { get; set; }
        
        /// <inheritdoc cref="ITaskContinuationInfo.AwaiterType"/>
        public AwaiterType AwaiterType { get; set; }
        
        /// <inheritdoc cref="ITaskArgumentDelegateInfo.TaskArgumentDelegateType"/>
        public string TaskArgumentDelegateType { get; set; }
        
        /// <inheritdoc cref="ITaskArgumentDelegateInfo.TaskArgumentDelegateParams"/>
        public string TaskArgumentDelegateParams { get; set; }
        
        /// <inheritdoc cref="ITaskContinuationInfo.TaskFlowId"/>
        public Guid? TaskFlowId { get; set; }
        
        /// <inheritdoc cref="ITaskContinuationInfo.AwaitedResultStatus"/>
        public TaskResultStatus? AwaitedResultStatus { get; set; }
        
        /// <inheritdoc cref="ITaskContinuationInfo.AwaitedResult"/>
        public string AwaitedResult { get; set; }

        /// <summary>
        /// Both arguments are dereferenced without checks, so neither may be null.
        /// </summary>
        public void BuildFrom(ITaskDefinition continuationTask,
            ITaskAwaiterDefinition awaiter)
        {
            Id = continuationTask.Id;
            // The task's tenant key is converted with As to this class's key type.
            TenantId = continuationTask.TenantKey.As<TTenantKey>();
            TaskType = continuationTask.TaskType;
            Name = continuationTask.Name;
            Arguments = continuationTask.Arguments;
            Options = continuationTask.Options;
            IsCancellationRequested = continuationTask.IsCancellationRequested;
            
            AwaiterId = awaiter.Id;
            AwaiterType = awaiter.AwaiterType;
            TaskArgumentDelegateType = awaiter.TaskArgumentDelegateType;
            TaskArgumentDelegateParams = awaiter.TaskArgumentDelegateParams;
            // The flow id comes from the awaiter, not from the task. BuildFrom leaves
            // AwaitedResultStatus and AwaitedResult untouched.
            TaskFlowId = awaiter.TaskFlowId;
        }
    }
}
