/*
 * Inputs for the job that writes an automation reference into a Jira issue: the issue key, the
 * automation details and the connection id.
 */
using System;

namespace UiPath.TestManagementHub.XRay.Connector.BackgroundTasks
{
    public class XRayUpdateAutomationBackgroundTaskArgs
    {
        public string JiraKey { get; set; }
        public Guid? AutomationId { get; set; }
        public string AutomationTestCaseName { get; set; }
        public string AutomationProjectName { get; set; }
        public Guid ConnectionId { get; set; }
    }
}
