using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class VpnGatewayPeering
    /// </summary>
    public partial class VpnGatewayPeering
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VpnGatewayPeering" /> class.
        /// </summary>
        public VpnGatewayPeering()
        {
            // With this constructor Key stays at Guid.Empty and State takes its enum default.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VpnGatewayPeering" /> class.
        /// </summary>
        /// <param name="key">Key (required).</param>
        /// <param name="name">name.</param>
        /// <param name="targetResourceId">targetResourceId.</param>
        /// <param name="targetAddressSpaces">TargetAddressSpaces.</param>
        /// <param name="state">State (required).</param>
        /// <param name="insertedDateTime">InsertedDateTime.</param>
        public VpnGatewayPeering(System.Guid key, VpnGatewayConnectionState state, string name = default(string), string targetResourceId = default(string), IList<string> targetAddressSpaces = default(IList<string>), System.DateTime? insertedDateTime = default(System.DateTime?))
        {
            // Only Key and State are required; the others may be null, and none is checked.
            Key = key;
            Name = name;
            TargetResourceId = targetResourceId;
            // The list is stored as the caller's reference and is not copied.
            TargetAddressSpaces = targetAddressSpaces;
            // The state uses VpnGatewayConnectionState, the same enum as connections; it is not
            // nullable.
            State = state;
            InsertedDateTime = insertedDateTime;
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
        /// Gets or Sets TargetResourceId
        /// </summary>
        [JsonProperty(PropertyName = "TargetResourceId")]
        public string TargetResourceId { get; set; }
        /// <summary>
        /// Gets or Sets TargetAddressSpaces
        /// </summary>
        [JsonProperty(PropertyName = "TargetAddressSpaces")]
        public IList<string> TargetAddressSpaces { get; set; }
        /// <summary>
        /// Gets or Sets State
        /// </summary>
        [JsonProperty(PropertyName = "State")]
        public VpnGatewayConnectionState State { get; set; }
        /// <summary>
        /// Gets or Sets InsertedDateTime
        /// </summary>
        [JsonProperty(PropertyName = "InsertedDateTime")]
        public System.DateTime? InsertedDateTime { get; set; }
        /// <summary>
        /// Executes custom initialization.
        /// </summary>
        partial void CustomInit();
    }
}
