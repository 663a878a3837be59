using System.Collections.Generic;

namespace UiPath.TestManager.Provisioner.IdentityServer.Api.Dto;

/// <summary>
/// Fields shared by create and update. Lifetimes are in seconds: 300 = 5 minutes, 3600 = 1 hour,
/// 2592000 = 30 days, 1296000 = 15 days.
/// </summary>
public abstract class BaseClientCommand
{
    public string ClientId { get; set; }
    public string ClientName { get; set; }

    public int IdentityTokenLifetime { get; set; } = 300; // 5 minutes

    public int AccessTokenLifetime { get; set; } = 3600; // 1 hour

    public int AuthorizationCodeLifetime { get; set; } = 300; // 5 minutes

    public int AbsoluteRefreshTokenLifetime { get; set; } = 2592000; // 30 days

    public int SlidingRefreshTokenLifetime { get; set; } = 1296000; // 15 days

    public string FrontChannelLogoutUri { get; set; }

    public bool AlwaysIncludeUserClaimsInIdToken { get; set; }

    public bool AlwaysSendClientClaims { get; set; }

    public bool RequireConsent { get; set; }

    public bool AllowOfflineAccess { get; set; }

    public bool UpdateAccessTokenClaimsOnRefresh { get; set; }
    public List<string> ClientSecrets { get; set; }

    public List<string> AllowedGrantTypes { get; set; }

    public List<string> RedirectUris { get; set; }

    public List<string> PostLogoutRedirectUris { get; set; }

    public List<string> AllowedCorsOrigins { get; set; }

    public List<string> AllowedScopes { get; set; }

    public bool RequireClientSecret { get; set; }

    // If set to false, no PKCE validation will be performed.
    public bool RequirePkce { get; set; }

    public bool AllowAccessTokensViaBrowser { get; set; }

    /// <summary>
    /// When unset this is ReUse, the enum's first member.
    /// </summary>
    public TokenUsage RefreshTokenUsage { get; set; }

    // This determines whether the refresh token will renew itself by using the SlidingRefreshTokenLifetime value (Sliding) or whether it will remain expired at some point based on the AbsoluteRefreshTokenLifetime value (Expiring).
    public TokenExpiration RefreshTokenExpiration { get; set; } = TokenExpiration.Absolute;
}
