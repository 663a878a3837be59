/*
 * Minimal log shape holding just the result and the start and end times. The result is written as
 * an enum name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class TestCaseLogStatsDto
    {
        [JsonProperty("result"), JsonConverter(typeof(StringEnumConverter))]
        public Result Result { get; set; }

        /// <summary>
        /// Both times are nullable, so a duration can be taken only when both are set.
        /// </summary>
        [JsonProperty("executionStart")]
        public DateTime? ExecutionStart { get; set; }

        [JsonProperty("executionEnd")]
        public DateTime? ExecutionEnd { get; set; }
    }
}
