/*
 * Event naming a deleted test case and, when there is one, its connector test case ID.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class TestCaseDeleted : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public Guid? ConnectorTestCaseId { get; set; }
}
