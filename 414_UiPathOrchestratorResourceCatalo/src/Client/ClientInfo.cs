namespace UiPath.Orchestrator.ResourceCatalog.Client
{
    /// <summary>
    /// Whom a catalog client calls for: the tenant's account and the tenant's key.
    /// </summary>
    public class ClientInfo
    {
        public ClientInfo(string accountId, string tenantKey)
        {
            AccountId = accountId;
            TenantKey = tenantKey;
        }

        public string AccountId { get; }
        public string TenantKey { get; }
    }
}
