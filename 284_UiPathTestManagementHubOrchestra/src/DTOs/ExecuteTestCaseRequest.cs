/*
 * Request body with input-argument variations as JSON objects; DefaultValueHandling.Ignore leaves
 * the list out of serialized output while it is null.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class ExecuteTestCaseRequest
    {
        [JsonProperty(DefaultValueHandling = DefaultValueHandling.Ignore)]
        public IEnumerable<JObject> InputArgumentsVariations { get; set; }
    }
}
