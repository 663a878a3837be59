/*
 * Holds one metered job execution, serialized as JSON under the camel-case names given on each
 * property.
 */
using System;
using System.Text.Json.Serialization;

namespace UiPath.Serverless.Handler.Client.Dto
{
    public class JobMeteredExecutionDto
    {
        [JsonPropertyName("id")]
        public Guid Id { get; set; }

        /// <summary>
        /// Also placed in the POST request path.
        /// </summary>
        [JsonPropertyName("jobKey")]
        public Guid JobKey {  get; set; }

        [JsonPropertyName("startTime")]
        public DateTime StartTime { get; set; }

        [JsonPropertyName("endTime")]
        public DateTime EndTime { get; set; }
    }
}
