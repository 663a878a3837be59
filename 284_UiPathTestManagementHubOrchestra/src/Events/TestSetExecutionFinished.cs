/*
 * Event for a finished test-set execution with its batch and test-set keys, nullable start and end
 * times, status, coverage state and a run number; its fields match TestSetExecutionStarted.
 */
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Events
{
    public class TestSetExecutionFinished : EventBase
    {
        public long TestSetExecutionId { get; set; }

        public Guid BatchExecutionKey { get; set; }

        public Guid TestSetKey { get; set; }

        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        public TestExecutionStatus Status { get; set; }

        public CoverageStatus CoverageStatus { get; set; }

        public int RunId { get; set; }
    }
}
