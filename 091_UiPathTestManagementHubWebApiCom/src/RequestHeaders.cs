/*
 * Defines header names used on requests. They cover forwarded-proxy headers, internal account and
 * tenant identity headers, and correlation, language, client and caller headers.
 */
namespace UiPath.TestManagementHub.WebApiCommon;

/// <summary>
/// Contains all header names sent per request from the client
/// </summary>
public static class RequestHeaders
{
    public const string ForwardedFor = "X-Forwarded-For";
    public const string ForwardedProto = "X-Forwarded-Proto";
    public const string ForwardedHost = "X-Forwarded-Host";
    public const string ForwardedPathBase = "X-Forwarded-PathBase";

    public const string AccountId = "X-UiPath-Internal-AccountId";
    public const string AccountName = "X-UiPath-Internal-AccountName";
    public const string TenantId = "X-UiPath-Internal-TenantId";
    public const string TenantName = "X-UiPath-Internal-TenantName";

    /// <summary>
    /// This is a separate tenant id header name, distinct from the internal TenantId header above.
    /// </summary>
    public const string OnPremTenantId = "X-UiPath-TenantGlobalId";
        
    public const string CorrelationId = "X-Correlation-ID";
    public const string AcceptLanguage = "Accept-Language";
    public const string ClientInfo = "X-Client-Info";

    /// <summary>
    /// Header name for the service-to-service IP range bypass.
    /// </summary>
    public const string S2SIpBypassHeader = "X-UiPath-S2S-IpRange";

    public const string CallerName = "X-Caller-Name";
}
