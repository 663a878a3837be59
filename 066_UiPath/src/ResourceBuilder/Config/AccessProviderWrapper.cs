/*
 * Decorates another IAccessProvider, remembering the resource URL per scope so repeated lookups
 * skip the inner provider, and forwarding every other member unchanged. Only the scope-only
 * GetResourceUrlAsync overload reads or fills the cache; entries live as long as the wrapper and
 * are never removed.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ResourceBuilder.ExternalProviders;
using UiPath.ResourceBuilder.Models;
using Microsoft.Extensions.Logging;

namespace UiPath.ResourceBuilder.Config;
public class AccessProviderWrapper : IAccessProvider
{
    private readonly IAccessProvider _inner;
    private readonly ILogger<AccessProviderWrapper> _logger;
    /// <summary>
    /// Keyed by the exact scope string with the default case-sensitive comparer, so "General" and
    /// "general" are cached separately.
    /// </summary>
    private readonly Dictionary<string, string> _resourceUrlCache;

    public AccessProviderWrapper(IAccessProvider inner, ILogger<AccessProviderWrapper> logger)
    {
        _inner = inner;
        _logger = logger;
        _resourceUrlCache = new Dictionary<string, string>();
    }

    public async Task<string> GetResourceUrlAsync(string scope, CancellationToken cancellationToken)
    {
        if (_resourceUrlCache.TryGetValue(scope, out var url))
        {
            _logger.LogInformation("Returning cached resource URL for scope: {scope}", scope);
            return url;
        }

        _logger.LogInformation("Fetching resource URL for scope: {scope}", scope);

        var resourceUrl = await _inner.GetResourceUrlAsync(scope, cancellationToken);

        // Stored only after the inner call completes, so a throw or cancellation caches nothing
        // and the next call retries; whatever the inner returns, null included, is served from
        // then on.
        _resourceUrlCache[scope] = resourceUrl;

        return resourceUrl;
    }

    public Task<string> GetAccessTokenAsync(IEnumerable<string> scopes, bool force = false, CancellationToken cancellationToken = default)
    {
        return _inner.GetAccessTokenAsync(scopes, force, cancellationToken);
    }

    public Task<Guid?> GetUserKeyAsync(CancellationToken cancellationToken = default)
    {
        return _inner.GetUserKeyAsync(cancellationToken);
    }

    public Task<Guid?> GetTenantKeyAsync(CancellationToken cancellationToken = default)
    {
        return _inner.GetTenantKeyAsync(cancellationToken);
    }

    public Task<Guid?> GetAccountKeyAsync(CancellationToken cancellationToken = default)
    {
        return _inner.GetAccountKeyAsync(cancellationToken);
    }

    public bool IsGatewayIntegrationEnabled()
    {
        return _inner.IsGatewayIntegrationEnabled();
    }

    /// <summary>
    /// Neither reads nor fills the cache.
    /// </summary>
    public Task<string> GetResourceUrlAsync(string scope, AuthenticationInfo authInfo, CancellationToken cancellationToken)
    {
        return _inner.GetResourceUrlAsync(scope, authInfo, cancellationToken);
    }
}
