/*
 * Attachment entry for an issue body: the upload token, plus the file name and MIME content type
 * to record.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.RedmineApi.Serialization.Post;

public class Upload
{
    [JsonProperty("token")]
    public string Token { get; set; }

    [JsonProperty("filename")]
    public string FileName { get; set; }

    [JsonProperty("content_type")]
    public string ContentType { get; set; }
}
