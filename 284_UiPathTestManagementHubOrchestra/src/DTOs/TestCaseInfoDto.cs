/*
 * Test case to run, identified by unique id, with optional input argument variations as raw JSON
 * objects and an execution order.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class TestCaseInfoDto
    {
        [JsonProperty("UniqueId")]
        public Guid UniqueId { get; set; }

        /// <summary>
        /// DefaultValueHandling.Ignore drops this field from serialized JSON when the list is null.
        /// </summary>
        [JsonProperty("InputArgumentsVariations", DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IEnumerable<JObject> InputArgumentsVariations { get; set; }

        [JsonProperty("ExecutionOrder")]
        public int ExecutionOrder { get; set; } = 0; // Default for non respectful sorting
    }
}
