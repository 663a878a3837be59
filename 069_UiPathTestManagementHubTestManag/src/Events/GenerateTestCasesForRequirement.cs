/*
 * Event message whose only payload is RequirementId, serialized under its property name.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class GenerateTestCasesForRequirement : EventBase
{
    [JsonProperty]
    public Guid RequirementId { get; set; }
}
