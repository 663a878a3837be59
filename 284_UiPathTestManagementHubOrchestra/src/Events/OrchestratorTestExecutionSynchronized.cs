/*
 * Event signalling that a test execution of a project was synchronized, identified by two GUIDs.
 */
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Events
{
    public class OrchestratorTestExecutionSynchronized : EventBase
    {
        public Guid TestExecutionId { get; set; }

        public Guid ProjectId { get; set; }
    }
}
