/*
 * One test case's result and end time, with JSON keys kept as the property names.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TestCaseResultDto
    {
        [JsonProperty]
        public Guid TestCaseId { get; set; }
        /// <summary>
        /// There is no StringEnumConverter here, unlike the log DTOs, so by default the result is
        /// written as a number.
        /// </summary>
        [JsonProperty]
        public Result Result { get; set; }
        [JsonProperty]
        public DateTime? ExecutionEnd { get;set; }
    }
}
