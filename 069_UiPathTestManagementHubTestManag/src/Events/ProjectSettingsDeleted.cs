/*
 * Event message naming a removed settings record by its Id and its ProjectId, with both marked for
 * JSON.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class ProjectSettingsDeleted : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public Guid ProjectId { get; set; }
}
