/*
 * Task result record with a generic tenant key that also satisfies ITaskResultInfo. Some of that
 * interface's members use other names or types, and explicit implementations map them onto the
 * public properties.
 */
using System;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.TaskFlows.Model
{
    public class TaskResultInfo<TTenantKey> : ITaskResultInfo
    {
        /// <summary>
        /// Backing field given by reference to KeyValue.Get whenever TenantKey is read.
        /// </summary>
        private KeyValue _tenantKey;
        
        /// <inheritdoc cref="ITaskDefinition.Id"/>
        public Guid Id { get; set; }
        
        /// <inheritdoc cref="ITaskDefinition.TenantId"/>
        public TTenantKey TenantId { get; set; }

        /// <inheritdoc cref="ITaskDefinition.TenantKey" />
        public virtual KeyValue TenantKey => KeyValue.Get(TenantId, ref _tenantKey);

        /// <inheritdoc cref="ITaskDefinition.TaskType"/>
        public TaskItemType TaskType { get; set; }

        /// <inheritdoc cref="ITaskDefinition.Name"/>
        public string Name { get; set; }

        /// <inheritdoc cref="ITaskDefinition.Arguments"/>
        public string Arguments { get; set; }
        
        /// <inheritdoc cref="ITaskResultInfo.Reference"/>
        public string Reference { get; set; }

        /// <inheritdoc cref="ITaskResultDefinition.TaskFlowId"/>
        public Guid? TaskFlowId { get; set; }

        /// <inheritdoc cref="ITaskResultInfo.ResultStatus"/>
        public TaskResultStatus? ResultStatus { get; set; }
        
        /// <inheritdoc cref="ITaskResultInfo.ResultValue"/>
        public string ResultValue { get; set; }

        /// <inheritdoc cref="ITaskResultInfo.IsCancellationRequested"/>
        public bool IsCancellationRequested { get; set; }
        
        /// <inheritdoc cref="ITaskResultInfo.AwaiterId"/>
        public Guid AwaiterId { get; set; }
        
        /// <inheritdoc cref="ITaskResultInfo.AwaiterType"/>
        public AwaiterType AwaiterType { get; set; }

        /// <summary>
        /// An enum-to-enum cast keeps the underlying numeric value, so TaskItemType and TaskType
        /// members must stay aligned in value.
        /// </summary>
        TaskType ITaskResultInfo.TaskType => (TaskType)TaskType;
        /// <summary>
        /// The handler type maps to Name, the external reference to Reference, and the result to
        /// ResultValue.
        /// </summary>
        string ITaskResultInfo.HandlerType => Name;
        string ITaskResultInfo.ExternalReference => Reference;
        string ITaskResultInfo.Result => ResultValue;
    }
}
