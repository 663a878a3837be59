/*
 * Event for a new test step, carrying its ID and the test case and project it belongs to.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class TestStepCreated : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public Guid TestCaseId { get; set; }

    [JsonProperty]
    public Guid ProjectId { get; set; }
}
