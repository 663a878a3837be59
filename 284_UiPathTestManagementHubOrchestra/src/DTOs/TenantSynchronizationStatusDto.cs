/*
 * Synchronization status of a batch execution: the id of the first incomplete test set execution
 * and an invalidation flag.
 */
using System;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class TenantSynchronizationStatusDto
    {
        public Guid BatchExecutionKey { get; set; }
        public long FirstSynchronizationIncompleteTestSetExecutionId { get; set; }
        public bool Invalidated { get; set; }
    }
}
