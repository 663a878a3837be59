/*
 * Attachment metadata for a test-case execution: numeric id, file name, MIME type, tags and
 * creation time.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class OrchestratorTestCaseExecutionAttachmentApiDto
    {
        [JsonProperty("id")]
        public long Id { get; set; }

        [JsonProperty("fileName")]
        public string FileName { get; set; }

        [JsonProperty("mimeType")]
        public string MimeType { get; set; }

        [JsonProperty("tags")]
        public string[] Tags { get; set; }
        
        /// <summary>
        /// Reads the JSON name creationTime into a property named Created.
        /// </summary>
        [JsonProperty("creationTime")]
        public DateTime Created { get; set; }
    }
}
