/*
 * Resets a test set execution identified by its Guid. It sets the status and two flags, one for
 * synchronization completion and one for a running re-execution, and it also carries the inherited
 * Version bytes.
 */
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands
{
    public class ResetTestSetExecution : VersionedEntityCommand
    {
        public Guid Id { get; set; }

        public TestExecutionStatus Status { get; set; }

        public bool SynchronizationComplete { get; set; }

        public bool IsReExecutionRunning { get; set; }
    }
}
