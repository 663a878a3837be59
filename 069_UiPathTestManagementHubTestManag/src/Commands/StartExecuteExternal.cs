using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

/// <summary>
/// Starts a run of an external project's tests; property names are fixed by the JsonProperty
/// attributes.
/// </summary>
public class StartExecuteExternal : CommandBase
{
    /// <summary>
    /// Test Execution Id. Used only for RobotSettings
    /// </summary>
    [JsonProperty("id")]
    public Guid Id { get; set; }

    /// <summary>
    /// External project that contains the TestSet &amp; TestCases.
    /// </summary>
    [JsonProperty("projectId")]
    public Guid ProjectId { get; set; }

    /// <summary>
    /// External TestSet to execute. Takes precedence over TestCaseIds.
    /// </summary>
    [JsonProperty("testSetId")]
    public Guid TestSetId { get; set; }

    /// <summary>
    /// External TestCases to execute. To be used with normal TestCases, not AutomationTestCases.
    /// </summary>
    [JsonProperty("testCaseIds")]
    public IList<Guid> TestCaseIds { get; set; }

    /// <summary>
    /// Source of ExecuteExternal
    /// </summary>
    [JsonProperty("source")]
    public Source Source { get; set; }

    /// <summary>
    /// TestSetId from external Project which is used to run the tests
    /// </summary>
    [JsonProperty("externalTestSetId")]
    public Guid ExternalTestSetId { get; set; }
}
