/*
 * Event carrying the id of the test execution whose result was deleted.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Reporting.Abstractions.Events;

public class ExecutionResultDeleted : EventBase
{
    [JsonProperty]
    public Guid TestExecutionId { get; set; }
}
