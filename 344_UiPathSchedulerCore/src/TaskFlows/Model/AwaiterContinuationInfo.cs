/*
 * Settable model of a continuation record that implements IAwaiterContinuationInfo, holding the
 * tenant id typed as TTenantKey and deriving the untyped TenantKey from it.
 */
using System;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.TaskFlows.Model
{
    public class AwaiterContinuationInfo<TTenantKey> : IAwaiterContinuationInfo<TTenantKey>
    {
        private KeyValue _tenantKey;

        public Guid Id { get; set; }

        public TTenantKey TenantId { get; set; }

        /// <summary>
        /// Computed from TenantId by KeyValue.Get, which receives the private _tenantKey field by
        /// ref; it is virtual, so subclasses can supply the key another way.
        /// </summary>
        public virtual KeyValue TenantKey { get { return KeyValue.Get(TenantId, ref _tenantKey); } }

        public TaskType TaskType { get; set; }

        public string HandlerType { get; set; }

        public string Arguments { get; set; }

        public string Options { get; set; }

        public Guid AwaiterId { get; set; }

        public AwaiterType AwaiterType { get; set; }
        
        public string TaskArgumentDelegateType { get; set; }

        public string TaskArgumentDelegateParams { get; set; }

        public Guid TaskFlowId { get; set; }

        public TaskResultStatus? AwaitedResultStatus { get; set; }

        public string AwaitedResult { get; set; }
    }
}
