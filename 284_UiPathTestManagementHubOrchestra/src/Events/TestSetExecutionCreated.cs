/*
 * Event for a new test-set execution: its id and name, the test set and folder it belongs to, the
 * batch key that test-case execution events also carry, its trigger type, status, coverage state
 * and creator.
 */
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Events
{
    public class TestSetExecutionCreated : EventBase
    {
        public long TestSetExecutionId { get; set; }

        public string Name { get; set; }

        public long TestSetId { get; set; }

        public long FolderId { get; set; }

        public Guid FolderKey { get; set; }

        public Guid BatchExecutionKey { get; set; }

        public ExecutionTriggerType TriggerType { get; set; }

        public TestExecutionStatus Status { get; set; }

        public CoverageStatus CoverageStatus { get; set; }

        /// <summary>
        /// Nullable, so an execution may have no recorded creating user.
        /// </summary>
        public long? CreatorUserId { get; set; }

        public DateTime CreationTime { get; set; }
    }
}
