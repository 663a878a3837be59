/*
 * Maps the "token" member of an upload object to a string.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.RedmineApi.Payloads.DTOs;

public class RedmineUpload
{
    [JsonProperty("token")]
    public string Token { get; set; }
}
