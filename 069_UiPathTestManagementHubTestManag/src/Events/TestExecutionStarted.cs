/*
 * Event carrying only the ID of the test execution that started.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class TestExecutionStarted : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }
}
