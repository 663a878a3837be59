namespace UiPath.AspNetCore.Authentication.OpenIdConnect;

/// <summary>
/// The OpenID Connect options with the multi-tenant settings: how long a tenant's options are
/// cached and whether the sign-in state is kept in the distributed cache.
/// </summary>
public class OpenIdConnectOptions : Microsoft.AspNetCore.Authentication.OpenIdConnect.OpenIdConnectOptions
{
    public double? MultiTenantOptionsCacheExpirationInMinutes { get; set; }

    public bool SaveOidcStateInDistributedCache { get; set; }
}
