/*
 * Carries the TmTestExecutionId that the orchestrator background job synchronizes.
 */
using System;

namespace UiPath.TestManagementHub.XRay.Connector.BackgroundTasks
{
    public class XRayOrchestratorBackgroundTaskArgs
    {
        public Guid TmTestExecutionId { get; set; }
    }
}
