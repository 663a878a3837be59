/*
 * Holds the organization key, tenant key, JWT token and user id together; the constructor sets
 * each one and all stay publicly settable.
 */
namespace UiPath.ResourceBuilder.Models;

public class AuthenticationInfo
{
    public string OrganizationKey { get; set; }

    public string TenantKey { get; set; }

    public string JwtToken { get; set; }

    public string UserId { get; set; }

    public AuthenticationInfo(string organizationKey, string tenantKey, string jwtToken, string userId)
    {
        OrganizationKey = organizationKey;
        TenantKey = tenantKey;
        JwtToken = jwtToken;
        UserId = userId;
    }
}
