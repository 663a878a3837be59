/*
 * Per-tenant AI license figures: allowed and used amounts, each split into AI robot and AI GPU
 * units read from snake-case JSON names.
 */
using Newtonsoft.Json;
using UiPath.Orchestrator.Core.Model;

namespace UiPath.Orchestrator.AiFabric.Model
{
    public class MLLicenseDto
    {
        public MLLicenseField Allowed { get; set; }
        public string TenantKey { get; set; }
        public MLLicenseField Used { get; set; }
    }

    public class MLLicenseField
    {
        [JsonProperty(PropertyName = "AI_ROBOT")]
        public long? AIROBOT { get; set; }
        [JsonProperty(PropertyName = "AI_GPU")]
        public long? AIGPU { get; set; }
    }
}
