/*
 * Event message for a new project, carrying its Id, Name, Description and ProjectPrefix string,
 * each serialized under the property's name.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class ProjectCreated : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public string Name { get; set; }

    [JsonProperty]
    public string Description { get; set; }

    [JsonProperty]
    public string ProjectPrefix { get; set; }
}
