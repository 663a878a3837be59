/*
 * Test execution tracked per connection: it pairs the internal execution id with an optional Jira
 * issue id and key, and keeps timing, sync state, overall status and RunId.
 */
using System;

using UiPath.TestManagementHub.Connectors.ConnectorContract.Enums;
using UiPath.TestManagementHub.XRay.Connector.Payloads.Enums;

namespace UiPath.TestManagementHub.XRay.Connector.Payloads.DTOs
{
    public class XRayTestExecutionDto
    {
        public Guid Id { get; set; }

        public Guid ConnectionId { get; set; }

        public Guid TmTestExecutionId { get; set; }

        public long? JiraId { get; set; }

        public string JiraKey { get; set; }

        public string Name { get; set; }

        public DateTime? ExecutionStart { get; set; }

        public DateTime? ExecutionFinished { get; set; }

        public SyncStatus SyncStatus { get; set; }

        public DateTime? SyncTimestamp { get; set; }

        public TestExecutionStatus Status { get; set; }
        
        public int RunId { get; set; }
        
        /// <summary>
        /// Only Cancelled and Finished count as finished, so any other status, including any member
        /// added to the enum later, reads as not finished.
        /// </summary>
        public bool IsFinished => this.Status == TestExecutionStatus.Cancelled || this.Status == TestExecutionStatus.Finished;
    }
}
