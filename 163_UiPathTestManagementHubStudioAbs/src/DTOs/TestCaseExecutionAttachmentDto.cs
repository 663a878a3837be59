using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Studio.Abstractions.DTOs;

/// <summary>
/// Stored attachment of a test case run; FileSize is in bytes.
/// </summary>
public class TestCaseExecutionAttachmentDto
{
    [JsonProperty("id")]
    public Guid Id { get; set; }

    [JsonProperty("testCaseLogId")]
    public Guid TestCaseLogId { get; set; }

    [JsonProperty("fileName")]
    public string? FileName { get; set; }

    [JsonProperty("fileSize")]
    public long FileSize { get; set; }
}
