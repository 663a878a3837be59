/*
 * Shared payload for test-case execution events, identifying the execution by numeric id and
 * unique GUID and linking it to its batch, job and test set, with timings, status and display
 * names. The started and finished events derive from it without adding fields.
 */
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Events
{
    public class TestCaseExecutionBase : EventBase
    {
        public long TestCaseExecutionId { get; set; }

        public Guid UniqueId { get; set; }

        public Guid BatchExecutionKey { get; set; }

        public Guid JobKey { get; set; }

        public Guid TestSetKey { get; set; }

        public DateTime? StartTime { get; set; }

        public DateTime? EndTime { get; set; }

        public string Info { get; set; }

        public string HostMachineName { get; set; }

        public string RobotName { get; set; }

        public string TestCaseName { get; set; }

        public string PackageIdentifier { get; set; }

        public TestExecutionStatus Status { get; set; }

        public int ExecutionOrder { get; set; }

        /// <summary>
        /// Builds the string with SerializationHelper, handing it the object and the
        /// HostMachineName and RobotName property names.
        /// </summary>
        public override string ToString() => SerializationHelper.SerializeObject(this, new List<string>
        {
            "HostMachineName",
            "RobotName"
        });
    }
}
