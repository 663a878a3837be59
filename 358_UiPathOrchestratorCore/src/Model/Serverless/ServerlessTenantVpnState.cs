namespace UiPath.Orchestrator.Core.Model.Serverless
{
    /// <summary>
    /// Where a tenant's serverless VPN stands.
    /// </summary>
    public enum ServerlessTenantVpnState
    {
        VpnDisabled = 0,
        Attaching = 1,
        Attached = 2,
        Detaching = 3,
    }
}
