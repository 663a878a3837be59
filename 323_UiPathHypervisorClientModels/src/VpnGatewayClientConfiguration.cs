using System.Collections;
using System.Collections.Generic;
using System.Runtime;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Represents the configuration for users that are connecting to the Azure
    /// VPN gateway
    /// </summary>
    public partial class VpnGatewayClientConfiguration
    {
        /// <summary>
        /// Initializes a new instance of the VpnGatewayClientConfiguration
        /// class.
        /// </summary>
        public VpnGatewayClientConfiguration() { }

        /// <summary>
        /// Initializes a new instance of the VpnGatewayClientConfiguration
        /// class.
        /// </summary>
        public VpnGatewayClientConfiguration(string clientAddressSpaces, System.Collections.Generic.IList<UiPath.Hypervisor.Client.Models.VpnGatewayClientRootCertificate> vpnClientRootCertificates)
        {
            // Address spaces arrive as one string, not a list; any splitting is left to the
            // receiver.
            ClientAddressSpaces = clientAddressSpaces;
            VpnClientRootCertificates = vpnClientRootCertificates;
        }

        [JsonProperty(PropertyName = "ClientAddressSpaces")]
        public string ClientAddressSpaces { get; set; }

        [JsonProperty(PropertyName = "VpnClientRootCertificates")]
        public System.Collections.Generic.IList<VpnGatewayClientRootCertificate> VpnClientRootCertificates { get; set; }
    }
}
