using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class VpnGatewayConnectionEditRequest
    /// </summary>
    public partial class VpnGatewayConnectionEditRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VpnGatewayConnectionEditRequest" /> class.
        /// </summary>
        public VpnGatewayConnectionEditRequest()
        {
            // All fields stay null here.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VpnGatewayConnectionEditRequest" /> class.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="targetIpAddress">TargetIpAddress.</param>
        /// <param name="targetAddressSpaces">TargetAddressSpaces.</param>
        /// <param name="sharedKey">SharedKey.</param>
        public VpnGatewayConnectionEditRequest(string name = default(string), string targetIpAddress = default(string), IList<string> targetAddressSpaces = default(IList<string>), string sharedKey = default(string))
        {
            // Every field is optional here, unlike the creation request, so a null field simply
            // sends no value for it.
            Name = name;
            TargetIpAddress = targetIpAddress;
            // The list is stored as the caller's reference and is not copied.
            TargetAddressSpaces = targetAddressSpaces;
            SharedKey = sharedKey;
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
        /// Executes custom initialization.
        /// </summary>
        partial void CustomInit();
    }
}
