/*
 * Event for one test case, given in TestCaseUnassigned, being removed from several requirements
 * listed by ID.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class TestCaseUnassignedFromMultipleRequirements : EventBase
{
    [JsonProperty]
    public Guid[] RequirementIds { get; set; }

    [JsonProperty]
    public Guid TestCaseUnassigned { get; set; }
}
