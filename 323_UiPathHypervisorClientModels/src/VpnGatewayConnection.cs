using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class VpnGatewayConnection
    /// </summary>
    public partial class VpnGatewayConnection
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VpnGatewayConnection" /> class.
        /// </summary>
        public VpnGatewayConnection()
        {
            // With this constructor Key stays at Guid.Empty and State takes its enum default.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VpnGatewayConnection" /> class.
        /// </summary>
        /// <param name="key">Key (required).</param>
        /// <param name="name">Name (required).</param>
        /// <param name="description">description.</param>
        /// <param name="targetIpAddress">TargetIpAddress (required).</param>
        /// <param name="targetAddressSpaces">TargetAddressSpaces (required).</param>
        /// <param name="internalProperty">Internal.</param>
        /// <param name="state">State (required).</param>
        /// <param name="insertedDateTime">InsertedDateTime.</param>
        public VpnGatewayConnection(System.Guid key, string name, string targetIpAddress, IList<string> targetAddressSpaces, VpnGatewayConnectionState state, string description = default(string), bool? internalProperty = default(bool?), System.DateTime? insertedDateTime = default(System.DateTime?))
        {
            // None of the arguments marked as required is checked; a null TargetAddressSpaces list
            // is accepted.
            Key = key;
            Name = name;
            Description = description;
            TargetIpAddress = targetIpAddress;
            // The list is stored as the caller's reference and is not copied.
            TargetAddressSpaces = targetAddressSpaces;
            // InternalProperty is written to JSON under the name "Internal".
            InternalProperty = internalProperty;
            // State is not nullable, so a response that leaves it out gives the enum's default
            // value.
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
        /// Gets or Sets Description
        /// </summary>
        [JsonProperty(PropertyName = "Description")]
        public string Description { get; set; }
        /// <summary>
        /// Gets or Sets TargetIpAddress
        /// </summary>
        [JsonProperty(PropertyName = "TargetIpAddress")]
        public string TargetIpAddress { get; set; }
        /// <summary>
        /// Gets or Sets TargetAddressSpaces
        /// </summary>
        [JsonProperty(PropertyName = "TargetAddressSpaces")]
        public IList<string> TargetAddressSpaces { get; set; }
        /// <summary>
        /// Gets or Sets InternalProperty
        /// </summary>
        [JsonProperty(PropertyName = "Internal")]
        public bool? InternalProperty { get; set; }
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
