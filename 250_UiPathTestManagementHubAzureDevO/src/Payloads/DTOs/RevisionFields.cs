/*
 * Same dotted keys as ResourceFields<T> but fixed to string values, and without the
 * uipath.pushtotmid key.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class RevisionFields
{
    [JsonProperty("System.Title")]
    public string SystemTitle { get; set; }

    [JsonProperty("System.Description")]
    public string SystemDescription { get; set; }

    [JsonProperty("System.TeamProject")]
    public string SystemTeamProject { get; set; }

    [JsonProperty("System.WorkItemType")]
    public string SystemWorkItemType { get; set; }

    /// <summary>
    /// Keys must match the AzureConstants field names; Newtonsoft leaves a property null when its
    /// key is missing from the payload.
    /// </summary>
    [JsonProperty("uipath.automationid")]
    public string UiPathAutomationId { get; set; }

    [JsonProperty("uipath.automationtestname")]
    public string UiPathAutomationTestName { get; set; }

    [JsonProperty("uipath.projectname")]
    public string UiPathProjectName { get; set; }
}
