/*
 * Event for a newly created test-case execution, carrying the ids and keys of its folder, job,
 * test-set execution and test case, the release version and number, and its status.
 */
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Events
{
    public class TestCaseExecutionCreated : EventBase
    {
        public Guid BatchExecutionKey { get; set; }

        public long TestCaseExecutionId { get; set; }

        public long FolderId { get; set; }

        public Guid FolderKey { get; set; }

        /// <summary>
        /// Nullable while JobKey is not, so the job can be referenced by key without a numeric id.
        /// </summary>
        public long? JobId { get; set; }

        public Guid JobKey { get; set; }

        public long TestSetExecutionId { get; set; }

        public long TestCaseId { get; set; }

        public long? ReleaseVersionId { get; set; }

        public string VersionNumber { get; set; }

        public string Info { get; set; }

        public TestExecutionStatus Status { get; set; }

        /// <summary>
        /// Text identifier that tells apart runs of the same test case with different data.
        /// </summary>
        public string DataVariationIdentifier { get; set; }

        public Guid UniqueId { get; set; }

        public int ExecutionOrder { get; set; }
    }
}
