/*
 * Command message recording a synchronization task for one test set execution within a tenant,
 * with its status and last update time.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;
namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands
{
    public class CreateOrchestratorSynchronizationTask : CommandBase
    {
        public long TaskId { get; set; }
        /// <summary>
        /// Null for a task that has no parent.
        /// </summary>
        public long? ParentTaskId { get; set; }
        public long TestSetExecutionId { get; set; }
        public OrchestratorSynchronizationTaskStatus Status { get; set; }
        public Guid TenantId { get; set; }
        public DateTime LastUpdated { get; set; }
    }
}
