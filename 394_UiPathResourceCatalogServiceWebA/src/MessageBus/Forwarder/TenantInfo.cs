namespace UiPath.ResourceCatalogService.MessageBus.Forwarder
{
    /// <summary>
    /// The account and tenant that an event is published for; <see cref="Null"/> when the message names none.
    /// </summary>
    public class TenantInfo
    {
        public static readonly TenantInfo Null = new TenantInfo(null, null);

        public TenantInfo(string accountKey, string tenantKey)
        {
            AccountKey = accountKey;
            TenantKey = tenantKey;
        }

        public string AccountKey { get; }

        public string TenantKey { get; }
    }
}
