/*
 * One assertion recorded in a test case log: its message, payload, outcome, time and an optional
 * screenshot.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TestCaseLogAssertionDto
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }
        
        [JsonProperty("testCaseLogId")]
        public Guid TestCaseLogId { get; set; }
        
        [JsonProperty("message")]
        public string Message { get; set; }
        
        [JsonProperty("payload")]
        public string Payload { get; set; }
        
        [JsonProperty("succeeded")]
        public bool Succeeded { get; set; }
        
        /// <summary>
        /// Serialized as hasScreenshot even though the property is named HasAttachment, so JSON
        /// clients see the other name.
        /// </summary>
        [JsonProperty("hasScreenshot")]
        public bool HasAttachment { get; set; }
        
        /// <summary>
        /// Nullable, so an assertion may carry no timestamp.
        /// </summary>
        [JsonProperty("timestamp")]
        public DateTime? Timestamp { get; set; }

        [JsonProperty("screenshot")]
        public AssertionScreenshotDto Screenshot { get; set; }
    }
}
