/*
 * Says which related data to expand when querying test-case executions: each entry names a
 * property and a string array of further expansions.
 */
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.RequestModels
{
    public class OrchestratorTestCaseExecutionRequestModel
    {
        public OrchestratorTestCaseExecutionExpandProperty[] Expand { get; set; }
    }

    public class OrchestratorTestCaseExecutionExpandProperty
    {
        public OrchestratorTestCaseExecutionExpand Property { get; set; }
        public string[] Expand { get; set; }
    }
}
