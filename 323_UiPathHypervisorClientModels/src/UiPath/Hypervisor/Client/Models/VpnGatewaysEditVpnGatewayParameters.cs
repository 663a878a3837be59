namespace UiPath.Hypervisor.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// The parameters of the edit VPN gateway action.
    /// </summary>
    public partial class VpnGatewaysEditVpnGatewayParameters
    {
        public VpnGatewaysEditVpnGatewayParameters() { }

        public VpnGatewaysEditVpnGatewayParameters(VpnGatewayEditRequest request = default(VpnGatewayEditRequest))
        {
            Request = request;
        }

        [JsonProperty(PropertyName = "request")]
        public VpnGatewayEditRequest Request { get; set; }
    }
}
