/*
 * Command applying imported data to a test execution by id: optional start and finish times and a
 * status. An unset Status is 0, which no TestExecutionStatus member names.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateTestExecutionFromImport : CommandBase
{
    [JsonProperty]
    public Guid Id { get; set; }
    [JsonProperty]
    public DateTime? ExecutionStart { get; set; }
    [JsonProperty]
    public DateTime? ExecutionFinished { get; set; }
    [JsonProperty]
    public TestExecutionStatus Status { get; set; }
}
