/*
 * Event carrying a new test case's ID, project, key, name and version, plus optional automation
 * and connector test case links.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class TestCaseCreated : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public Guid ProjectId { get; set; }

    [JsonProperty]
    public string ObjKey { get; set; }

    [JsonProperty]
    public string Name { get; set; }

    [JsonProperty]
    public string Version { get; set; }

    /// <summary>
    /// Nullable, like ConnectorTestCaseId, so the event can describe a test case that has neither
    /// link.
    /// </summary>
    [JsonProperty]
    public Guid? AutomationId { get; set; }

    [JsonProperty]
    public string ForeignReference { get; set; }

    [JsonProperty]
    public Guid? ConnectorTestCaseId { get; set; }
}
