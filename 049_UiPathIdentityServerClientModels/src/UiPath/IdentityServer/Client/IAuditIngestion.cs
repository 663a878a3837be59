namespace UiPath.IdentityServer.Client
{
    /// <summary>
    /// The AuditIngestion API accessor.
    /// </summary>
    public interface IAuditIngestion : IAuditIngestionAsync
    {
    }
}
