/*
 * Event for several test cases, listed by ID, being removed from one requirement; the reverse
 * shape of the multiple-requirements event.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class TestCasesUnassignedFromRequirement : EventBase
{
    [JsonProperty]
    public Guid RequirementId { get; set; }

    [JsonProperty]
    public Guid[] TestCasesUnassigned { get; set; }
}
