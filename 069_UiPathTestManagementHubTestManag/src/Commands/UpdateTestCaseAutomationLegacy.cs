/*
 * Keeps the data of UpdateTestCaseAutomation and overrides each member only to read and write
 * snake_case JSON keys, including the correlation id inherited from the command base.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateTestCaseAutomationLegacy : UpdateTestCaseAutomation
{
    [JsonProperty("correlation_id")]
    public override Guid CorrelationId { get; set; }

    [JsonProperty("test_case_id")]
    public override Guid TestCaseId { get; set; }

    [JsonProperty("automation_id")]
    public override Guid? AutomationId { get; set; }

    [JsonProperty("automation_test_case_name")]
    public override string AutomationTestCaseName { get; set; }

    [JsonProperty("automation_project_name")]
    public override string AutomationProjectName { get; set; }
}
