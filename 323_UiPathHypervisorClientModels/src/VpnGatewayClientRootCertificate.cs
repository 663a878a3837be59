using System.Runtime;
using global::Newtonsoft.Json;
using global::Newtonsoft.Json.Converters;


namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Represents a root certificate for the Azure VPN gateway
    /// </summary>
    public partial class VpnGatewayClientRootCertificate
    {
        /// <summary>
        /// Initializes a new instance of the VpnGatewayClientRootCertificate
        /// class.
        /// </summary>
        public VpnGatewayClientRootCertificate() { }

        /// <summary>
        /// Initializes a new instance of the VpnGatewayClientRootCertificate
        /// class.
        /// </summary>
        public VpnGatewayClientRootCertificate(string name, string publicCertificateData)
        {
            // Certificate data is carried as a string and is not validated here.
            Name = name;
            PublicCertificateData = publicCertificateData;
        }

        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "PublicCertificateData")]
        public string PublicCertificateData { get; set; }
    }
}
