/*
 * Command setting the automation test case name and automation project name for one test case,
 * with each JSON key taken from its property name.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateTestCaseAutomationNames : CommandBase
{
    [JsonProperty]
    public Guid TestCaseId { get; set; }
    [JsonProperty]
    public string AutomationTestCaseName { get; set; }
    [JsonProperty]
    public string AutomationProjectName { get; set; }
}
