/*
 * Per-component settings for the HTTP forwarder: named client, endpoint path, retry count and the
 * byte budget for one batch.
 */
namespace UiPath.Platform.Ledger.SubscriberForwarders.Sql.Http;
public class LedgerHttpOptions
{
    public int ConnectionTimeout { get; set; } = 5;
    public int HttpRetryCount { get; set; } = 2;
    public int BatchSizeLimit { get; set; } = 30 * 1024 * 1024; //30mb
    public string ClientName { get; set; } = string.Empty;
    public string HostUrl { get; set; } = string.Empty;

    public string Api { get; set; } = string.Empty;
}
