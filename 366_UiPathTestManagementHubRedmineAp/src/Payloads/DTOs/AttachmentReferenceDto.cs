/*
 * Maps a JSON object whose "upload" member carries an upload token.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.RedmineApi.Payloads.DTOs;

public class AttachmentReferenceDto
{
    [JsonProperty("upload")]
    public RedmineUpload Upload { get; set; }
}
