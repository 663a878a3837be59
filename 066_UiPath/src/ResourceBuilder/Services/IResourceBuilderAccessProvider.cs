/*
 * Mirrors IAccessProvider for resource builder code, except that GetResourceUrlAsync has no
 * authentication-info overload and authentication info is supplied through a scope instead.
 */
using UiPath.ResourceBuilder.Models;
using UiPath.ResourceBuilder.ExternalProviders;

namespace UiPath.ResourceBuilder.Services;

public interface IResourceBuilderAccessProvider
{
    Task<string> GetResourceUrlAsync(string scope, CancellationToken cancellationToken = default);

    Task<string> GetAccessTokenAsync(IEnumerable<string> scopes, bool force = false,
        CancellationToken cancellationToken = default);

    Task<Guid?> GetUserKeyAsync(CancellationToken cancellationToken = default);

    Task<Guid?> GetTenantKeyAsync(CancellationToken cancellationToken = default);

    Task<Guid?> GetAccountKeyAsync(CancellationToken cancellationToken = default);

    bool IsGatewayIntegrationEnabled();

    /// <summary>
    /// Returns an IDisposable, so the usual pattern is a using block around the calls that need
    /// this authentication info.
    /// </summary>
    IDisposable UsingScopedAuthenticationInfo(AuthenticationInfo authenticationInfo);
}
