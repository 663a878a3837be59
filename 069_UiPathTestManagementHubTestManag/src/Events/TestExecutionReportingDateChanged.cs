/*
 * Event giving a test execution's ID and its new reporting date.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class TestExecutionReportingDateChanged : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public DateTime ReportingDate { get; set; }
}
