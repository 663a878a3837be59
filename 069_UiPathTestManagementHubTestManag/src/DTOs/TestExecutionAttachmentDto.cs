/*
 * Metadata for one file attached to a test execution. It mirrors the test case log attachment but
 * is keyed by testExecutionId, and its size is also a long.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TestExecutionAttachmentDto
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("testExecutionId")]
        public Guid TestExecutionId { get; set; }

        [JsonProperty("fileName")]
        public string FileName { get; set; }

        [JsonProperty("fileSize")]
        public long FileSize { get; set; }
    }
}
