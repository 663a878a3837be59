/*
 * Variant of CreateTestCase that overrides its virtual properties only to give them snake_case
 * JSON names, so Newtonsoft.Json maps keys such as project_id and container_id.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

/// <summary>
/// Represents a command to create a test case.
/// </summary>
public class CreateTestCaseLegacy : CreateTestCase
{
    /// <summary>
    /// Version is not overridden here, so it keeps the base class name Version while the overridden
    /// fields use snake_case.
    /// </summary>
    [JsonProperty("correlation_id")]
    public override Guid CorrelationId { get; set; }

    [JsonProperty("project_id")]
    public override Guid ProjectId { get; set; }

    [JsonProperty("input_params")]
    public override string InputParams { get; set; }
    [JsonProperty("automation_id")]
    public override Guid? AutomationId { get; set; }
    [JsonProperty("container_id")]
    public override Guid ContainerId { get; set; }
    [JsonProperty("foreign_reference")]
    public override string ForeignReference { get; set; }
    [JsonProperty("connector_test_case_id")]
    public override Guid? ConnectorTestCaseId { get; set; }
}
