/*
 * Event carrying only the ID of the test execution being re-executed.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class TestReExecutionStarted : EventBase
{
    [JsonProperty]
    public Guid TestExecutionId { get; set; }
}
