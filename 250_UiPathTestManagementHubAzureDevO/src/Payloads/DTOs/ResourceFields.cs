/*
 * Maps the dotted work item field keys to properties that all share type T, so one closed type
 * decides how every field value is read.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class ResourceFields<T>
{
    [JsonProperty("System.Title")]
    public T SystemTitle { get; set; }

    [JsonProperty("System.Description")]
    public T SystemDescription { get; set; }

    [JsonProperty("System.TeamProject")]
    public T SystemTeamProject { get; set; }

    [JsonProperty("System.WorkItemType")]
    public T SystemWorkItemType { get; set; }

    /// <summary>
    /// These four keys are the same strings as the AzureConstants field names; renaming only one
    /// side breaks the mapping.
    /// </summary>
    [JsonProperty("uipath.automationid")]
    public T UiPathAutomationId { get; set; }

    [JsonProperty("uipath.automationtestname")]
    public T UiPathAutomationTestName { get; set; }

    [JsonProperty("uipath.projectname")]
    public T UiPathProjectName { get; set; }

    [JsonProperty("uipath.pushtotmid")]
    public T UiPathPushToTestManagerId { get; set; }
}
