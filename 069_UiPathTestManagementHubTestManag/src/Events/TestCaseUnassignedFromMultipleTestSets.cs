/*
 * Event for one test case, given in TestCaseUnassigned, being removed from several test sets
 * listed by ID.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class TestCaseUnassignedFromMultipleTestSets : EventBase
{
    [JsonProperty]
    public Guid[] TestSetIds { get; set; }

    [JsonProperty]
    public Guid TestCaseUnassigned { get; set; }
}
