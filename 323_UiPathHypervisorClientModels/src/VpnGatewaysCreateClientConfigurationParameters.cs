using System.Runtime;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    public partial class VpnGatewaysCreateClientConfigurationParameters
    {
        /// <summary>
        /// Initializes a new instance of the
        /// VpnGatewaysCreateClientConfigurationParameters class.
        /// </summary>
        public VpnGatewaysCreateClientConfigurationParameters() { }

        /// <summary>
        /// Initializes a new instance of the
        /// VpnGatewaysCreateClientConfigurationParameters class.
        /// </summary>
        public VpnGatewaysCreateClientConfigurationParameters(VpnGatewayClientConfiguration request = default(VpnGatewayClientConfiguration))
        {
            // The request may be null through the default parameter; nothing here checks it.
            Request = request;
        }

        /// <summary>
        /// Represents the configuration for users that are connecting to the
        /// Azure VPN gateway
        /// </summary>
        [JsonProperty(PropertyName = "request")]
        public VpnGatewayClientConfiguration Request { get; set; }
    }
}
