/*
 * Contract for resolving service URLs by scope and getting access tokens for a set of scopes, with
 * an overload that takes explicit authentication info.
 */
using UiPath.ResourceBuilder.Models;

namespace UiPath.ResourceBuilder.ExternalProviders;
public interface IAccessProvider
{
    Task<string> GetResourceUrlAsync(string scope, CancellationToken cancellationToken);
    Task<string> GetResourceUrlAsync(string scope, AuthenticationInfo authInfo, CancellationToken cancellationToken);
    Task<string> GetAccessTokenAsync(IEnumerable<string> scopes, bool force = false,
        CancellationToken cancellationToken = default);
    /// <summary>
    /// The keys are Guid?, so a missing user, tenant or account key can come back as null rather
    /// than an empty Guid.
    /// </summary>
    Task<Guid?> GetUserKeyAsync(CancellationToken cancellationToken = default);
    Task<Guid?> GetTenantKeyAsync(CancellationToken cancellationToken = default);
    Task<Guid?> GetAccountKeyAsync(CancellationToken cancellationToken = default);
    bool IsGatewayIntegrationEnabled();
}
