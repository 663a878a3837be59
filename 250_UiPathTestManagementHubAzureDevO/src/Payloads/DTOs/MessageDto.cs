/*
 * Holds one message in three renderings, plain text, HTML and markdown, read from the webhook's
 * message and detailedMessage keys.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.AzureDevOps.Api.Payloads.DTOs;

public class MessageDto
{
    [JsonProperty("text")]
    public string Text { get; set; }

    [JsonProperty("html")]
    public string Html { get; set; }

    [JsonProperty("markdown")]
    public string Markdown { get; set; }
}
