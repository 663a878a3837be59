/*
 * Event message carrying only the updated project's Id, without the changed fields.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class ProjectUpdated : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }
}
