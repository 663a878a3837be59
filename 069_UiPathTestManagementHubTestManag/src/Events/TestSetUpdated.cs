/*
 * Event with a test set's ID and its current key, name and description; it has no project or
 * source fields.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class TestSetUpdated : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public string ObjKey { get; set; }

    [JsonProperty]
    public string Name { get; set; }

    [JsonProperty]
    public string Description { get; set; }
}
