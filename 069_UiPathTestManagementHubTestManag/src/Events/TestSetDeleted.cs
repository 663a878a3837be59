/*
 * Event carrying only the ID of the deleted test set.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class TestSetDeleted : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }
}
