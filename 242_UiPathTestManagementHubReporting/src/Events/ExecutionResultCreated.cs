/*
 * Event carrying the id of the test execution whose result was created.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Reporting.Abstractions.Events;

public class ExecutionResultCreated : EventBase
{
    [JsonProperty]
    public Guid TestExecutionId { get; set; }
}
