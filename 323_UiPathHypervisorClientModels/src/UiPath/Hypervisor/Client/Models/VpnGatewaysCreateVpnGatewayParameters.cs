namespace UiPath.Hypervisor.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// The parameters of the create VPN gateway action.
    /// </summary>
    public partial class VpnGatewaysCreateVpnGatewayParameters
    {
        public VpnGatewaysCreateVpnGatewayParameters() { }

        public VpnGatewaysCreateVpnGatewayParameters(VpnGatewayCreationRequest request = default(VpnGatewayCreationRequest))
        {
            Request = request;
        }

        [JsonProperty(PropertyName = "request")]
        public VpnGatewayCreationRequest Request { get; set; }
    }
}
