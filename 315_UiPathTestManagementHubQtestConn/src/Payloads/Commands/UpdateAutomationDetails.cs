/*
 * Command carrying the automation linked to a hub test case: its id and the test case and project
 * names.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;

public class UpdateAutomationDetails : CommandBase
{
    [JsonProperty("tmTestCaseId")]
    public Guid TmTestCaseId { get; set; }

    /// <summary>
    /// Nullable, so a message can leave the automation id empty.
    /// </summary>
    [JsonProperty("automationId")]
    public Guid? AutomationId { get; set; }

    [JsonProperty("automationTestCaseName")]
    public string AutomationTestCaseName { get; set; }

    [JsonProperty("automationProjectName")]
    public string AutomationProjectName { get; set; }
}
