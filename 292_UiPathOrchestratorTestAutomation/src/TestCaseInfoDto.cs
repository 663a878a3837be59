/*
 * Holds one test case for JSON exchange: a required id, a package identifier, and optional
 * input-argument variations kept as raw JSON objects.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.Orchestrator.TestAutomation.Dto
{
    public class TestCaseInfoDto
    {
        /// <summary>
        /// Deserializing throws if this property is missing or null.
        /// </summary>
        [JsonProperty(Required = Required.Always)]
        public Guid UniqueId { get; set; }

        public string PackageIdentifier { get; set; }

        /// <summary>
        /// Left out of serialized JSON while null.
        /// </summary>
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IEnumerable<JObject> InputArgumentsVariations { get; set; }
    }
}
