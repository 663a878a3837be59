/*
 * Event message carrying a requirement's Id with its ObjKey, Name, Description and
 * ForeignReference; unlike RequirementCreated it has no ProjectId or connector id.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class RequirementUpdated : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public string ObjKey { get; set; }

    [JsonProperty]
    public string Name { get; set; }

    [JsonProperty]
    public string Description { get; set; }

    [JsonProperty]
    public string ForeignReference { get; set; }
}
