/*
 * Per-project settings: the prefix, a maximum number of test steps and the project time zone as a
 * string.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class ProjectSettingsDto
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        /// <summary>
        /// The bare attributes on the next three properties give keys equal to the property names.
        /// </summary>
        [JsonProperty]
        public Guid ProjectId { get; set; }

        [JsonProperty]
        public string ProjectPrefix { get; set; }

        [JsonProperty]
        public int MaxNumberOfTestSteps { get; set; }

        [JsonProperty("projectTimeZone")]
        public string ProjectTimeZone { get; set; }
    }
}
