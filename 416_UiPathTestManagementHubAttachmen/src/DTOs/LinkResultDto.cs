/*
 * Wraps a single link string, serialized under the JSON key "link".
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Attachment.Abstractions.DTOs;

public class LinkResultDto
{
    [JsonProperty("link")]
    public string Link { get; set; }
}
