/*
 * Request changing a test case's automation link, with AutomationId nullable so that a JSON null
 * binds without error.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class UpdateTestCaseAutomationRequest
{
    [JsonProperty("automationId")]
    public Guid? AutomationId { get; set; }

    [JsonProperty("automationTestCaseName")]
    public string AutomationTestCaseName { get; set; }

    [JsonProperty("automationProjectName")]
    public string AutomationProjectName { get; set; }
}
