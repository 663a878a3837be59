/*
 * Command naming by Id the test execution whose re-execution is finished.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class FinishTestReExecution : CommandBase
{
    [JsonProperty]
    public Guid Id { get; set; }
}
