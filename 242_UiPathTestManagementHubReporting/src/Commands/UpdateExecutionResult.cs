/*
 * Update counterpart of CreateExecutionResult. Its finish time is nullable, so an update can leave
 * it unset.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Reporting.Abstractions.Commands;

public class UpdateExecutionResult : ExecutionResultBase
{
    [JsonProperty]
    public DateTime? ExecutionFinished { get; set; }
}
