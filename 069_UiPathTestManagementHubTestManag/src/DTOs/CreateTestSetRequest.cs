/*
 * Holds the fields for creating a test set in a project and container, with its source, source
 * details and whether coverage is enabled.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs
{
    public class CreateTestSetRequest : IProjectAware
    {
        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("projectId")]
        public Guid ProjectId { get; set; }
        
        [JsonProperty("containerId")]
        public Guid ContainerId { get; set; }
        
        [JsonProperty("sourceDetails")]
        public string SourceDetails { get; set; }
        
        /// <summary>
        /// These attributes work together: Populate fills TestManager into a missing key, and
        /// StringEnumConverter reads and writes the source as its enum name instead of a number.
        /// </summary>
        [JsonProperty("source", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue(Source.TestManager)]
        [JsonConverter(typeof(StringEnumConverter))]
        public Source Source { get; set; } = Source.TestManager;

        /// <summary>
        /// This is explicitly false, the same as the bool default, so omitting enableCoverage
        /// leaves coverage off.
        /// </summary>
        [JsonProperty("enableCoverage")]
        public bool EnableCoverage { get; set; } = false;
    }
}
