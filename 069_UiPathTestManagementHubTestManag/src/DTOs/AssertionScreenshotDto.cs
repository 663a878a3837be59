/*
 * Holds an assertion screenshot's file name, size in a long and URL, each mapped to a camelCase
 * JSON key through Newtonsoft attributes.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
public class AssertionScreenshotDto
{
    [JsonProperty("fileName")]
    public string FileName { get; set; }

    [JsonProperty("fileSize")]
    public long FileSize { get; set; }

    [JsonProperty("url")]
    public string Url { get; set; }
}
