using UiPath.Semantic.Activities.Enums;

namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// How an HTTP client is made: whether its requests carry the user's token, where relative addresses lead and how
/// long a request may take (null: the client's default).
/// </summary>
internal class HttpClientOptions
{
    /// <summary>An authenticated client of the semantic server.</summary>
    public static HttpClientOptions Default => new HttpClientOptions();

    public bool RequiresAuthentication { get; set; } = true;

    /// <summary>
    /// Whether a request refused as unauthorized may be sent again with a refreshed token; the clients made here send
    /// each request once.
    /// </summary>
    public bool RetryOnUnauthorized { get; set; } = true;

    public BaseAddressType BaseAddressType { get; set; } = BaseAddressType.SemanticService;

    public TimeSpan? Timeout { get; set; }
}
