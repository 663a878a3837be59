/*
 * Event carrying only the ID of the test case that was unlinked.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class TestCaseUnlinked : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }
}
