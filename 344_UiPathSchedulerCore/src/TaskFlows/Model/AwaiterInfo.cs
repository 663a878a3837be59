/*
 * Stored form of an awaiter with a tenant key of generic type. Initialize fills it from awaiter
 * options and a creation time, and the id and continuation task id are set afterwards through
 * SetId and SetContinuationTaskId.
 */
using System;

namespace UiPath.Scheduler.Core.TaskFlows.Model
{
    public class AwaiterInfo<TTenantKey> : IAwaiterInfo<TTenantKey>
    {
        /// <summary>
        /// Backing field passed by reference to KeyValue.Get whenever TenantKey is read.
        /// </summary>
        private KeyValue _tenantKey;

        /// <inheritdoc cref="IAwaiterInfo.Id"/>
        public Guid Id { get; set; }
        
        /// <inheritdoc cref="IAwaiterInfo.TenantId"/>
        public TTenantKey TenantId { get; set; }

        /// <inheritdoc cref="IAwaiterInfo.TenantKey"/>
        public virtual KeyValue TenantKey => KeyValue.Get(TenantId, ref _tenantKey);
        
        /// <inheritdoc cref="IAwaiterInfo.AwaiterType"/>
        public AwaiterType AwaiterType { get; set; }

        /// <inheritdoc cref="IAwaiterInfo.AwaitedId"/>
        public Guid? AwaitedId { get; set; }

        /// <inheritdoc cref="IAwaiterInfo.AwaitedReference"/>
        public string AwaitedReference { get; set; }

        /// <inheritdoc cref="IAwaiterInfo.GroupId"/>
        public Guid? GroupId { get; set; }

        /// <inheritdoc cref="IAwaiterInfo.Status"/>
        public AwaiterStatus Status { get; set; }

        /// <inheritdoc cref="IAwaiterInfo.ContinuationOptions"/>
        public ContinuationOptions ContinuationOptions { get; set; }

        /// <inheritdoc cref="IAwaiterInfo.ContinuationTaskId"/>
        public Guid? ContinuationTaskId { get; set; }
        
        /// <inheritdoc cref="ITaskArgumentDelegateInfo.TaskArgumentDelegateType"/>
        public string TaskArgumentDelegateType { get; set; }
        
        /// <inheritdoc cref="ITaskArgumentDelegateInfo.TaskArgumentDelegateParams"/>
        public string TaskArgumentDelegateParams { get; set; }

        public Guid TaskFlowId { get; set; }

        /// <inheritdoc cref="IAwaiterInfo.CreationTime"/>
        public DateTime CreationTime { get; set; }

        /// <inheritdoc cref="IAwaiterInfo.CompletionTime"/>
        public DateTime? CompletionTime { get; set; }

        public virtual void Initialize(IAwaiterOptions options, DateTime creationTime)
        {
            // Id is cleared to default, so a reused instance starts without an id; the real id
            // arrives later through SetId.
            Id = default;
            // The tenant from the options is converted with As to this class's key type.
            TenantId = options.TenantId.As<TTenantKey>();
            AwaiterType = options.AwaiterType;
            AwaitedId = options.AwaitedId;
            AwaitedReference = options.AwaitedReference;
            GroupId = options.GroupId;
            ContinuationOptions = options.ContinuationOptions;

            TaskArgumentDelegateType = options.TaskArgumentDelegateType;
            TaskArgumentDelegateParams = options.TaskArgumentDelegateParams;

            TaskFlowId = options.TaskFlowId;
            // Status, ContinuationTaskId and CompletionTime are not touched, so they keep whatever
            // values the instance already held.
            CreationTime = creationTime;
        }

        public void SetId(Guid id)
        {
            Id = id;
        }

        /// <summary>
        /// Called after Initialize, which leaves this property unchanged; the interceptor sets it
        /// to the awaiting task's id.
        /// </summary>
        public void SetContinuationTaskId(Guid continuationTaskId)
        {
            ContinuationTaskId = continuationTaskId;
        }
    }
}
