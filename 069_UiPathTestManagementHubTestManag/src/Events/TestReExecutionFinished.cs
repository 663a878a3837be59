/*
 * Event for a finished re-execution, carrying the execution and project IDs, the results per test
 * case and the status. It declares these fields itself rather than inheriting the action base.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class TestReExecutionFinished : EventBase
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public Guid ProjectId { get; set; }

    [JsonProperty]
    public IEnumerable<TestCaseResultDto> TestCaseResults { get; set; }

    [JsonProperty]
    public TestExecutionStatus Status { get; set; }
}
