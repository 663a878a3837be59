/*
 * Set of related links on a work item, each one an href: the item itself, its updates, revisions,
 * comments, HTML view, type and fields. Any key missing from the JSON stays null after
 * deserialisation.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class Links
{
    [JsonProperty("self")]
    public HtmlClassDto Self { get; set; }

    [JsonProperty("workItemUpdates")]
    public HtmlClassDto WorkItemUpdates { get; set; }

    [JsonProperty("workItemRevisions")]
    public HtmlClassDto WorkItemRevisions { get; set; }

    [JsonProperty("workItemComments")]
    public HtmlClassDto WorkItemComments { get; set; }

    [JsonProperty("html")]
    public HtmlClassDto Html { get; set; }

    [JsonProperty("workItemType")]
    public HtmlClassDto WorkItemType { get; set; }

    [JsonProperty("fields")]
    public HtmlClassDto Fields { get; set; }
}
