/*
 * Event carrying the Id of a project summary that was created.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Reporting.Abstractions.Events;

public class ProjectSummaryCreated : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }
}
