using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class VpnGatewayCreationRequest
    /// </summary>
    public partial class VpnGatewayCreationRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VpnGatewayCreationRequest" /> class.
        /// </summary>
        public VpnGatewayCreationRequest()
        {
            // With this constructor Name and VnetAddressSpace stay null, even though they are
            // marked as required.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VpnGatewayCreationRequest" /> class.
        /// </summary>
        /// <param name="name">Name (required).</param>
        /// <param name="description">description.</param>
        /// <param name="vnetAddressSpace">VnetAddressSpace (required).</param>
        /// <param name="dnsServers">DnsServers.</param>
        /// <param name="sku">sku.</param>
        public VpnGatewayCreationRequest(string name, string vnetAddressSpace, string description = default(string), IList<string> dnsServers = default(IList<string>), VpnGatewaySku? sku = default(VpnGatewaySku?))
        {
            // Name and VnetAddressSpace are required arguments, but nothing here checks them.
            Name = name;
            Description = description;
            VnetAddressSpace = vnetAddressSpace;
            // DnsServers is stored as the caller's reference; null and an empty list are different
            // values in JSON.
            DnsServers = dnsServers;
            // A null Sku sends no SKU value rather than the enum's default.
            Sku = sku;
            CustomInit();
        }
    
        /// <summary>
        /// Gets or Sets Name
        /// </summary>
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
        /// <summary>
        /// Gets or Sets Description
        /// </summary>
        [JsonProperty(PropertyName = "Description")]
        public string Description { get; set; }
        /// <summary>
        /// Gets or Sets VnetAddressSpace
        /// </summary>
        [JsonProperty(PropertyName = "VnetAddressSpace")]
        public string VnetAddressSpace { get; set; }
        /// <summary>
        /// Gets or Sets DnsServers
        /// </summary>
        [JsonProperty(PropertyName = "DnsServers")]
        public IList<string> DnsServers { get; set; }
        /// <summary>
        /// Gets or Sets Sku
        /// </summary>
        [JsonProperty(PropertyName = "Sku")]
        public VpnGatewaySku? Sku { get; set; }
        /// <summary>
        /// Executes custom initialization.
        /// </summary>
        partial void CustomInit();
    }
}
