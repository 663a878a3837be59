using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class VpnGatewayConnectionCreationRequest
    /// </summary>
    public partial class VpnGatewayConnectionCreationRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VpnGatewayConnectionCreationRequest" /> class.
        /// </summary>
        public VpnGatewayConnectionCreationRequest()
        {
            // All fields stay null here, including SharedKey and the other values marked as
            // required.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VpnGatewayConnectionCreationRequest" /> class.
        /// </summary>
        /// <param name="name">Name (required).</param>
        /// <param name="targetIpAddress">TargetIpAddress (required).</param>
        /// <param name="targetAddressSpaces">TargetAddressSpaces (required).</param>
        /// <param name="sharedKey">SharedKey (required).</param>
        /// <param name="internalProperty">Internal.</param>
        public VpnGatewayConnectionCreationRequest(string name, string targetIpAddress, IList<string> targetAddressSpaces, string sharedKey, bool? internalProperty = default(bool?))
        {
            // Required arguments are stored without checks; a null or empty SharedKey passes
            // through to the request.
            Name = name;
            TargetIpAddress = targetIpAddress;
            // The list is stored as the caller's reference, and an empty list is accepted as it
            // is.
            TargetAddressSpaces = targetAddressSpaces;
            SharedKey = sharedKey;
            // This value is sent as "Internal"; leaving it null sends no flag at all, which is
            // different from false.
            InternalProperty = internalProperty;
            CustomInit();
        }
    
        /// <summary>
        /// Gets or Sets Name
        /// </summary>
        [JsonProperty(PropertyName = "Name")]
        public string Name { get; set; }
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
        /// Gets or Sets SharedKey
        /// </summary>
        [JsonProperty(PropertyName = "SharedKey")]
        public string SharedKey { get; set; }
        /// <summary>
        /// Gets or Sets InternalProperty
        /// </summary>
        [JsonProperty(PropertyName = "Internal")]
        public bool? InternalProperty { get; set; }
        /// <summary>
        /// Executes custom initialization.
        /// </summary>
        partial void CustomInit();
    }
}
