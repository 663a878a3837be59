/*
 * JSON shape with hyphenated property names carrying a product name, a policy name and a free-form
 * data payload.
 */
using Newtonsoft.Json;

namespace UiPath.Studio.Orchestrator.RoboticsOps.Model
{
    public class RoboticsOpsExport
    {
        [JsonProperty(PropertyName = "product-name")]
        public string ProductName { get; set; }

        [JsonProperty(PropertyName = "policy-name")]
        public string PolicyName { get; set; }

        [JsonProperty(PropertyName = "data")]
        public object Data { get; set; }
    }
}
