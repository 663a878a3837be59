namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// AuditQuery operations.
    /// </summary>
    public partial interface IAuditQuery
    {
    }
}
