/*
 * Event carrying only the ID of the deleted test execution.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class TestExecutionDeleted : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }
}
