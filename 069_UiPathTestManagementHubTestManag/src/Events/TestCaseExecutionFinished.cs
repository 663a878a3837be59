/*
 * Event for one test case finishing within a test execution, carrying its Result and a separate
 * HasError flag.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class TestCaseExecutionFinished : EventBase
{
    [JsonProperty]
    public Guid TestCaseId { get; set; }

    [JsonProperty]
    public Guid TestExecutionId { get; set; }

    [JsonProperty]
    public Result Result { get; set; }

    /// <summary>
    /// Kept apart from Result, so an error can be reported alongside any result value.
    /// </summary>
    [JsonProperty]
    public bool HasError { get; set; }
}
