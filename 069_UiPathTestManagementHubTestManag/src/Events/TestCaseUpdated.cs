/*
 * Event with a test case's current key, name, description, version and project, plus its
 * automation ID and the names of the automation's test case and project.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class TestCaseUpdated : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public string ObjKey { get; set; }

    [JsonProperty]
    public string Name { get; set; }

    [JsonProperty]
    public string Description { get; set; }

    [JsonProperty]
    public string Version { get; set; }

    /// <summary>
    /// Nullable, so the event can carry a test case with no automation ID.
    /// </summary>
    [JsonProperty]
    public Guid? AutomationId { get; set; }

    [JsonProperty]
    public string AutomationTestCaseName { get; set; }

    [JsonProperty]
    public string AutomationProjectName { get; set; }

    [JsonProperty]
    public Guid ProjectId { get; set; }
}
