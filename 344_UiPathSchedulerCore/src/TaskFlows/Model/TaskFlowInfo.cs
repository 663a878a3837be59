using System;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Scheduler.Core.TaskFlows.Model
{
    /// <summary>
    /// Represent a task flow.
    /// </summary>
    public record TaskFlowInfo
    {
        /// <summary>
        /// Create a task flow info.
        /// </summary>
        /// <param name="id">Unique identifier of the flow.</param>
        /// <param name="tenantId">The tenant the flow belongs to.</param>
        /// <param name="correlationId">If part of a group of flows, the id of the group.</param>
        public TaskFlowInfo(Guid id,
            KeyValue tenantId,
            Guid? correlationId = null)
        {
            // Arguments stay null and CompletelyLoaded false on this path; callers that need
            // arguments must load the task data.
            Id = id;
            TenantId = tenantId;
            CorrelationId = correlationId;
        }

        /// <summary>
        /// Create a task flow info form the data of the specified task's data.
        /// </summary>
        /// <param name="flowData">The task data instance.</param>
        /// <param name="correlationId">Optional correlation id.</param>
        public TaskFlowInfo(ITaskDataInfo flowData, Guid? correlationId = default)
            : this(flowData.Id, flowData.TenantKey, correlationId)
        {
            // Only this constructor marks the flow as loaded, because the arguments come from the
            // stored task data.
            Arguments = flowData.Arguments;
            CompletelyLoaded = true;
        }

        /// <summary>
        /// Returns the unique identifier of the flow.
        /// </summary>
        public Guid Id { get; }
        
        /// <summary>
        /// Returns the tenant the flow belongs to.
        /// </summary>
        public KeyValue TenantId { get; }

        /// <summary>
        /// Returns the correlation id if the flow is part of a group of flows.
        /// </summary>
        public Guid? CorrelationId { get; }
        
        /// <summary>
        /// Returns the task flow arguments.
        /// </summary>
        public string Arguments { get; }

        /// <summary>
        /// Returns true if the task flow arguments are populated.
        /// </summary>
        public bool CompletelyLoaded { get; }
    }
}
