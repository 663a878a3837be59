/*
 * Command naming, by its id, the test execution whose result should be removed.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Reporting.Abstractions.Commands;

public class DeleteExecutionResult : CommandBase
{
    [JsonProperty]
    public Guid TestExecutionId { get; set; }
}
