/*
 * Event message whose only payload is a Guid Id, serialized through Newtonsoft.Json attributes.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class AssignedTestCasesToRequirement : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }
}
