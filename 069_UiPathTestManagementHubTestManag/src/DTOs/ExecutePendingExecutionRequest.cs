/*
 * Carries only the execution type to apply when a pending execution is run.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class ExecutePendingExecutionRequest
    {
        [JsonProperty("executionType")]
        public ExecutionType ExecutionType { get; set; }
    }
}
