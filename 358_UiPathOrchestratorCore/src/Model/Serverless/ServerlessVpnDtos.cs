namespace UiPath.Orchestrator.Core.Model.Serverless
{
    /// <summary>
    /// The state of a tenant's VPN gateway, as the serverless control plane reports it.
    /// </summary>
    public class ServerlessVpnGatewayStatusDto
    {
        public ServerlessTenantVpnState Status { get; set; }
    }

    /// <summary>
    /// The VPN gateway's state with the address range it serves.
    /// </summary>
    public class ServerlessVpnGatewayCidrStatusDto : ServerlessVpnGatewayStatusDto
    {
        public string Cidr { get; set; }
    }

    /// <summary>
    /// The VPN settings a tenant asks for.
    /// </summary>
    public class ServerlessVpnSettingsDto
    {
        public string Cidr { get; set; }
    }

    /// <summary>
    /// The attach request sent to the serverless control plane.
    /// </summary>
    public class ServerlessVpnAttachSettingsDto
    {
        public string Cidr { get; set; }
    }
}
