/*
 * Request body naming one TestExecutionId and an ExecutionType under the keys testExecutionId and
 * executionType.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

public class ReExecuteTestExecutionRequest
{
    [JsonProperty("testExecutionId")]
    public Guid TestExecutionId { get; set; }

    [JsonProperty("executionType")]
    public ExecutionType ExecutionType { get; set; }
}
