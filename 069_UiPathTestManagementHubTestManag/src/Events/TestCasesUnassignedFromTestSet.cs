/*
 * Event for several test cases, listed by ID, being removed from one test set; the reverse shape
 * of the multiple-test-sets event.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class TestCasesUnassignedFromTestSet : EventBase
{
    [JsonProperty]
    public Guid TestSetId { get; set; }

    [JsonProperty]
    public Guid[] TestCasesUnassigned { get; set; }
}
