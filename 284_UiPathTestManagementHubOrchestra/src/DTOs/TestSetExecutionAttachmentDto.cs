/*
 * Metadata of a file attached to a test set execution, carrying the owning execution's id, file
 * name, MIME type, tags and creation time.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class TestSetExecutionAttachmentDto
    {
        [JsonProperty("Id")]
        public long Id { get; set; }
        [JsonProperty("TestSetExecutionId")]
        public long TestSetExecutionId { get; set; }
        [JsonProperty("FileName")]
        public string FileName { get; set; }
        [JsonProperty("MimeType")]
        public string MimeType { get; set; }
        [JsonProperty("Tags")]
        public string[] Tags { get; set; }
        /// <summary>
        /// Bound to CreationTime in JSON.
        /// </summary>
        [JsonProperty("CreationTime")]
        public DateTime Created { get; set; }
    }
}
