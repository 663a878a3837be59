using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class VpnGateway
    /// </summary>
    public partial class VpnGateway
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VpnGateway" /> class.
        /// </summary>
        public VpnGateway()
        {
            // With this constructor Key stays at Guid.Empty and State takes its enum default, even
            // though the other constructor marks both as required.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VpnGateway" /> class.
        /// </summary>
        /// <param name="key">Key (required).</param>
        /// <param name="name">Name (required).</param>
        /// <param name="description">description.</param>
        /// <param name="vnetAddressSpace">VnetAddressSpace (required).</param>
        /// <param name="vnetGatewaySubnetAddressSpace">VnetGatewaySubnetAddressSpace (required).</param>
        /// <param name="publicIp">publicIp.</param>
        /// <param name="resourceId">resourceId.</param>
        /// <param name="location">location.</param>
        /// <param name="state">State (required).</param>
        /// <param name="sku">sku.</param>
        /// <param name="insertedDateTime">InsertedDateTime.</param>
        /// <param name="dnsServers">DnsServers.</param>
        /// <param name="connections">Connections.</param>
        /// <param name="maxUserConnections">MaxUserConnections.</param>
        /// <param name="peerings">Peerings.</param>
        public VpnGateway(System.Guid key, string name, string vnetAddressSpace, string vnetGatewaySubnetAddressSpace, VpnGatewayState state, string description = default(string), string publicIp = default(string), string resourceId = default(string), string location = default(string), VpnGatewaySku? sku = default(VpnGatewaySku?), System.DateTime? insertedDateTime = default(System.DateTime?), IList<string> dnsServers = default(IList<string>), IList<VpnGatewayConnection> connections = default(IList<VpnGatewayConnection>), int? maxUserConnections = default(int?), IList<VpnGatewayPeering> peerings = default(IList<VpnGatewayPeering>))
        {
            // The required arguments come first in the signature, but none of them is checked, so
            // null strings or Guid.Empty are accepted.
            Key = key;
            Name = name;
            Description = description;
            VnetAddressSpace = vnetAddressSpace;
            VnetGatewaySubnetAddressSpace = vnetGatewaySubnetAddressSpace;
            PublicIp = publicIp;
            ResourceId = resourceId;
            Location = location;
            // State is not nullable, so a response that leaves it out gives the enum's default
            // value instead of null.
            State = state;
            // Sku is nullable, unlike State, so a missing SKU can be told apart from a default
            // one.
            Sku = sku;
            InsertedDateTime = insertedDateTime;
            // The three lists are stored as the same references and are not copied, so changes
            // made by the caller show up here; any of them may be null.
            DnsServers = dnsServers;
            Connections = connections;
            // A null MaxUserConnections means no value was given, which is different from a limit
            // of 0.
            MaxUserConnections = maxUserConnections;
            Peerings = peerings;
            CustomInit();
        }
    
        /// <summary>
        /// Gets or Sets Key
        /// </summary>
        [JsonProperty(PropertyName = "Key")]
        public System.Guid Key { get; set; }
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
        /// Gets or Sets VnetGatewaySubnetAddressSpace
        /// </summary>
        [JsonProperty(PropertyName = "VnetGatewaySubnetAddressSpace")]
        public string VnetGatewaySubnetAddressSpace { get; set; }
        /// <summary>
        /// Gets or Sets PublicIp
        /// </summary>
        [JsonProperty(PropertyName = "PublicIp")]
        public string PublicIp { get; set; }
        /// <summary>
        /// Gets or Sets ResourceId
        /// </summary>
        [JsonProperty(PropertyName = "ResourceId")]
        public string ResourceId { get; set; }
        /// <summary>
        /// Gets or Sets Location
        /// </summary>
        [JsonProperty(PropertyName = "Location")]
        public string Location { get; set; }
        /// <summary>
        /// Gets or Sets State
        /// </summary>
        [JsonProperty(PropertyName = "State")]
        public VpnGatewayState State { get; set; }
        /// <summary>
        /// Gets or Sets Sku
        /// </summary>
        [JsonProperty(PropertyName = "Sku")]
        public VpnGatewaySku? Sku { get; set; }
        /// <summary>
        /// Gets or Sets InsertedDateTime
        /// </summary>
        [JsonProperty(PropertyName = "InsertedDateTime")]
        public System.DateTime? InsertedDateTime { get; set; }
        /// <summary>
        /// Gets or Sets DnsServers
        /// </summary>
        [JsonProperty(PropertyName = "DnsServers")]
        public IList<string> DnsServers { get; set; }
        /// <summary>
        /// Gets or Sets Connections
        /// </summary>
        [JsonProperty(PropertyName = "Connections")]
        public IList<VpnGatewayConnection> Connections { get; set; }
        /// <summary>
        /// Gets or Sets MaxUserConnections
        /// </summary>
        [JsonProperty(PropertyName = "MaxUserConnections")]
        public int? MaxUserConnections { get; set; }
        /// <summary>
        /// Gets or Sets Peerings
        /// </summary>
        [JsonProperty(PropertyName = "Peerings")]
        public IList<VpnGatewayPeering> Peerings { get; set; }
        /// <summary>
        /// Executes custom initialization.
        /// </summary>
        partial void CustomInit();
    }
}
