/*
 * Wraps the license key returned for a pool heartbeat; it defaults to null when not supplied.
 */
using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    public class PoolHeartbeatResponse
    {
        public PoolHeartbeatResponse()
        {
        }
        public PoolHeartbeatResponse(string licenseKey = default)
        {
            LicenseKey = licenseKey;
        }

        [JsonProperty(PropertyName = "LicenseKey")]
        public string LicenseKey { get; set; }
    }
}
