/*
 * Metadata for one file attached to a test case log: its name and size. The size is a long, so
 * values past the int limit of about 2 GB fit.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TestCaseLogAttachmentDto
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("testCaseLogId")]
        public Guid TestCaseLogId { get; set; }

        [JsonProperty("fileName")]
        public string FileName { get; set; }

        [JsonProperty("fileSize")]
        public long FileSize { get; set; }
    }
}
