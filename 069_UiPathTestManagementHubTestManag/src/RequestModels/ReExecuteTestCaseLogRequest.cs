/*
 * Request body naming TestCaseLogIds within one TestExecutionId together with an ExecutionType,
 * under camelCase JSON keys; TestCaseLogIds stays null if it is omitted.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

public class ReExecuteTestCaseLogRequest
{
    [JsonProperty("testCaseLogIds")]
    public IEnumerable<Guid> TestCaseLogIds { get; set; }

    [JsonProperty("testExecutionId")]
    public Guid TestExecutionId { get; set; }

    [JsonProperty("executionType")]
    public ExecutionType ExecutionType { get; set; }
}
