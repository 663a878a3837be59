/*
 * Holds the JSON record of a finished search index rebuild: when it finished, the Guid in doneBy,
 * and the rebuild strategy.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.Search.Abstractions.Enums;

namespace UiPath.TestManagementHub.Search.Abstractions.DTOs
{
    public class SearchIndexDto
    {
        [JsonProperty("finishedAt")]
        public DateTime FinishedAt { get; set; }

        [JsonProperty("doneBy")]
        public Guid DoneBy { get; set; }

        /// <summary>
        /// With no name given, the JSON key is the property name "Strategy", and
        /// StringEnumConverter writes the enum as its name text, not as a number.
        /// </summary>
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public RebuildStrategy Strategy { get; set; }
    }
}
