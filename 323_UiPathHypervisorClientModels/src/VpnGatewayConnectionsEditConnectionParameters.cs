using Newtonsoft.Json;

namespace UiPath.Hypervisor.Client.Models
{
    /// <summary>
    /// Class VpnGatewayConnectionsEditConnectionParameters
    /// </summary>
    public partial class VpnGatewayConnectionsEditConnectionParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="VpnGatewayConnectionsEditConnectionParameters" /> class.
        /// </summary>
        public VpnGatewayConnectionsEditConnectionParameters()
        {
            // Request stays null until it is assigned.
            CustomInit();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VpnGatewayConnectionsEditConnectionParameters" /> class.
        /// </summary>
        /// <param name="request">request.</param>
        public VpnGatewayConnectionsEditConnectionParameters(VpnGatewayConnectionEditRequest request = default(VpnGatewayConnectionEditRequest))
        {
            // The same reference is stored; null is accepted.
            Request = request;
            CustomInit();
        }
    
        /// <summary>
        /// Gets or Sets Request
        /// </summary>
        [JsonProperty(PropertyName = "request")]
        public VpnGatewayConnectionEditRequest Request { get; set; }
        /// <summary>
        /// Executes custom initialization.
        /// </summary>
        partial void CustomInit();
    }
}
