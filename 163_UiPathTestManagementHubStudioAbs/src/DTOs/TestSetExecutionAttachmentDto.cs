/*
 * JSON shape of a stored test set attachment; TestExecutionId travels as testSetExecutionId.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Studio.Abstractions.DTOs;

public class TestSetExecutionAttachmentDto
{
    [JsonProperty("id")]
    public Guid Id { get; set; }

    [JsonProperty("testSetExecutionId")]
    public Guid TestExecutionId { get; set; }

    [JsonProperty("fileName")]
    public string? FileName { get; set; }

    [JsonProperty("fileSize")]
    public long FileSize { get; set; }
}
