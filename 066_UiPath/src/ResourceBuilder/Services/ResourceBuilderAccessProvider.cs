/*
 * Wraps an IAccessProvider so that authentication details can be overridden for the current async
 * flow. UsingScopedAuthenticationInfo stores an AuthenticationInfo in async-local storage that all
 * instances share. While that value is set, the access token comes straight from it. The account,
 * tenant and user keys also come from it when they parse as GUIDs, and otherwise from the wrapped
 * provider. Resource URL lookups pass the scoped info on to the wrapped provider. Empty tokens are
 * rejected, and blank URLs become null.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.ResourceBuilder.Exceptions;
using UiPath.ResourceBuilder.ExternalProviders;
using UiPath.ResourceBuilder.Models;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Services;

/// <summary>
/// Resource Builder access provider for SDK.
/// </summary>
public class ResourceBuilderAccessProvider : IResourceBuilderAccessProvider
{
    private readonly IAccessProvider _accessProvider;
    private readonly ILogger<ResourceBuilderAccessProvider> _logger;
    // Use async-local storage to flow the scoped authentication info
    private static readonly AsyncLocal<AuthenticationInfo?> _autheticationInfo = new();

    public ResourceBuilderAccessProvider(IAccessProvider accessProvider, ILogger<ResourceBuilderAccessProvider> logger)
    {
        _accessProvider = accessProvider;
        _logger = logger;
    }

    /// <inheritdoc />
    public async Task<string> GetAccessTokenAsync(IEnumerable<string> scopes, bool force = false, CancellationToken cancellationToken = default)
    {
        // A scoped JWT is returned as it is, with no logging and no empty check, and the scopes,
        // force flag and cancellation token go unused.
        if (_autheticationInfo.Value != null)
        {
            return _autheticationInfo.Value.JwtToken;
        }

        _logger.LogInformation("Getting access token for scopes: {Scopes}", string.Join(", ", scopes));
        var accessToken = await _accessProvider.GetAccessTokenAsync(scopes, force, cancellationToken);

        // An empty token from the wrapped provider fails with a BadRequestException that carries
        // code "1013" instead of being returned.
        if (string.IsNullOrEmpty(accessToken))
        {
            _logger.LogWarning("Access token for scopes: {Scopes} is null or empty.", string.Join(", ", scopes));
            throw new BadRequestException("1013", $"Getting access token for scopes: {string.Join(", ", scopes)} returned null or empty.");
        }

        return accessToken;
    }

    /// <inheritdoc />
    public async Task<Guid?> GetAccountKeyAsync(CancellationToken cancellationToken = default)
    {
        // A scoped key that is not a valid GUID falls through to the wrapped provider rather than
        // failing; the tenant and user lookups below behave the same way.
        if (_autheticationInfo.Value != null && Guid.TryParse(_autheticationInfo.Value.OrganizationKey, out var organizationKey))
        {
            return organizationKey;
        }

        return await _accessProvider.GetAccountKeyAsync(cancellationToken);
    }

    /// <inheritdoc />
    public async Task<string?> GetResourceUrlAsync(string scope, CancellationToken cancellationToken = default)
    {
        _logger.LogInformation("Getting resource url for scope: {Scope}", scope);
        string? resourceUrl;
        if (_autheticationInfo.Value != null)
        {
            resourceUrl = await _accessProvider.GetResourceUrlAsync(scope, _autheticationInfo.Value, cancellationToken);
        }
        else
        {
            resourceUrl = await _accessProvider.GetResourceUrlAsync(scope, cancellationToken);
        }

        // Whitespace-only URLs count as missing, so callers get null for both absent and blank
        // values.
        if (string.IsNullOrWhiteSpace(resourceUrl))
        {
            _logger.LogInformation("No resource url retrieved for scope: {Scope}", scope);
            return null;
        }

        _logger.LogInformation("Received resource url: {ResourceUrl} for scope: {Scope}", resourceUrl ?? "N/A", scope);
        return resourceUrl;
    }

    /// <inheritdoc />
    public async Task<Guid?> GetTenantKeyAsync(CancellationToken cancellationToken = default)
    {
        if (_autheticationInfo.Value != null && Guid.TryParse(_autheticationInfo.Value.TenantKey, out var tenantKey))
        {
            return tenantKey;
        }

        return await _accessProvider.GetTenantKeyAsync(cancellationToken);
    }

    /// <inheritdoc />
    public async Task<Guid?> GetUserKeyAsync(CancellationToken cancellationToken = default)
    {
        if (_autheticationInfo.Value != null && Guid.TryParse(_autheticationInfo.Value.UserId, out var userKey))
        {
            return userKey;
        }

        return await _accessProvider.GetUserKeyAsync(cancellationToken);
    }

    /// <inheritdoc />
    public bool IsGatewayIntegrationEnabled() => _accessProvider.IsGatewayIntegrationEnabled();

    /// <inheritdoc />
    public IDisposable UsingScopedAuthenticationInfo(AuthenticationInfo authenticationInfo)
    {
        // The previous value is captured so that a nested scope restores its outer scope when
        // disposed.
        var currentAuthenticationInfo = _autheticationInfo.Value;
        _autheticationInfo.Value = authenticationInfo;
        return new DisposeAction(() =>
        {
            // The value is restored only if this scope's info is still current; if a later scope
            // replaced it and has not been disposed, that value is left in place.
            if (ReferenceEquals(_autheticationInfo.Value, authenticationInfo))
            {
                _autheticationInfo.Value = currentAuthenticationInfo;
            }
        });
    }
}
