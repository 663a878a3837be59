/*
 * Test step log variant for migration that adds an optional attachment id to the base fields.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class TestStepLogMigrationDto : TestStepLogDtoBase
{
    [JsonProperty("attachmentId")]
    public Guid? AttachmentId { get; set; }
    [JsonProperty("id")]
    public Guid? TestStepId { get; set; }
}
