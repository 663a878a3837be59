/*
 * Shared base of CreateExecutionResult and UpdateExecutionResult. It identifies the test execution
 * and its project and carries four result counts: passed, failed, no result and not executed.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Reporting.Abstractions.Commands;

public abstract class ExecutionResultBase : CommandBase
{
    [JsonProperty]
    public Guid TestExecutionId { get; set; }

    [JsonProperty]
    public Guid ProjectId { get; set; }

    [JsonProperty]
    public int Passed { get; set; }

    [JsonProperty]
    public int Failed { get; set; }

    [JsonProperty]
    public int NoResult { get; set; }

    [JsonProperty]
    public int NotExecuted { get; set; }
}
