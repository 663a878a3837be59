using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class VpnGatewaysCreateConnectionParameters
    /// </summary>
    public partial class VpnGatewaysCreateConnectionParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VpnGatewaysCreateConnectionParameters" /> class.
        /// </summary>
        public VpnGatewaysCreateConnectionParameters()
        {
            // Request stays null until it is assigned.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VpnGatewaysCreateConnectionParameters" /> class.
        /// </summary>
        /// <param name="request">request.</param>
        public VpnGatewaysCreateConnectionParameters(VpnGatewayConnectionCreationRequest request = default(VpnGatewayConnectionCreationRequest))
        {
            // The same reference is stored; null is accepted, and so are the shared key and other
            // values inside it, without any checks.
            Request = request;
            CustomInit();
        }
    
        /// <summary>
        /// Gets or Sets Request
        /// </summary>
        [JsonProperty(PropertyName = "request")]
        public VpnGatewayConnectionCreationRequest Request { get; set; }
        /// <summary>
        /// Executes custom initialization.
        /// </summary>
        partial void CustomInit();
    }
}
