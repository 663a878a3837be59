#nullable enable

using System.IdentityModel.Tokens.Jwt;
using UiPath.Orchestrator.Core.Web;

namespace UiPath.Orchestrator.Security.Auth.Common.Helpers;

public class TenantPropertiesResolver : ITenantPropertiesResolver
{
    private readonly IHttpHeadersProvider _httpHeadersProvider;

    public TenantPropertiesResolver(IHttpHeadersProvider httpHeadersProvider)
    {
        _httpHeadersProvider = httpHeadersProvider;
    }

    public string? GetTenantKey(string? accessToken)
    {
        string? tenantKey = _httpHeadersProvider.GetValue("X-UiPath-Internal-TenantId");

        // An empty header counts as absent, and a present header wins over the token's claim.
        if (!string.IsNullOrEmpty(tenantKey))
        {
            return tenantKey;
        }

        // access token can be null when the requests are made over an internal non tenant-aware token (not containing the tenant claim).
        if (!string.IsNullOrEmpty(accessToken))
        {
            // The token is parsed without validating its signature.
            JwtSecurityToken accessTokenToken = new(accessToken!);
            // The host tenant yields an empty string rather than null, so callers can tell "host"
            // apart from "no tenant found".
            if (accessTokenToken.Claims.IsHostTenant()) return string.Empty;
            accessTokenToken.TryGetClaim("prt_id", out tenantKey);
        }
        return tenantKey;
    }
}
