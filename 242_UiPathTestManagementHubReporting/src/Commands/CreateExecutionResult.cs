/*
 * Command to record a new execution result. It adds start, finish and reporting timestamps to the
 * shared counts, and unlike the update command, the finish time is not nullable.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Reporting.Abstractions.Commands;

public class CreateExecutionResult : ExecutionResultBase
{
    [JsonProperty]
    public DateTime ExecutionFinished { get; set; }

    [JsonProperty]
    public DateTime ExecutionStart { get; set; }

    [JsonProperty]
    public DateTime ReportingDate { get; set; }
}
