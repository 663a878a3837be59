/*
 * Old and new value of one field in a work item update, both held as strings.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class FieldUpdateDto
{
    [JsonProperty("oldValue")]
    public string OldValue { get; set; }
    [JsonProperty("newValue")]
    public string NewValue { get; set; }
}
