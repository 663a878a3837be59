using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class VpnGatewayEditRequest
    /// </summary>
    public partial class VpnGatewayEditRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VpnGatewayEditRequest" /> class.
        /// </summary>
        public VpnGatewayEditRequest()
        {
            // All fields stay null with this constructor.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VpnGatewayEditRequest" /> class.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="description">description.</param>
        /// <param name="dnsServers">DnsServers.</param>
        /// <param name="sku">sku.</param>
        public VpnGatewayEditRequest(string name = default(string), string description = default(string), IList<string> dnsServers = default(IList<string>), VpnGatewaySku? sku = default(VpnGatewaySku?))
        {
            // Every field is optional; this request type has no VnetAddressSpace.
            Name = name;
            Description = description;
            // The list is stored as the caller's reference, and null is allowed.
            DnsServers = dnsServers;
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
