/*
 * Event carrying only the ID of the updated test step.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class TestStepUpdated : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }
}
