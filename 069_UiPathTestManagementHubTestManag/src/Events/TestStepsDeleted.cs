/*
 * Event listing the deleted test step IDs in the array Id, with their test case and the count of
 * steps that test case still holds.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class TestStepsDeleted : EventBase
{
    [JsonProperty]
    public Guid[] Id { get; set; }

    [JsonProperty]
    public Guid TestCaseId { get; set; }

    [JsonProperty]
    public int CountRemainingTestSteps { get; set; }
}
