/*
 * Builds absolute backend and frontend URLs for the current request and checks redirect targets
 * against the frontend URL. BuildUrl first picks a root. With the gateway enabled and no
 * BackendUrl configured, it uses the request's scheme and host, or the identity authority's when
 * there is no request. Otherwise it uses the configured Endpoint or FrontendUrl. It then appends
 * the request PathBase and the relative path. GetValidRedirectUri compares a target with the
 * frontend URL and returns that URL instead when the check fails.
 */
using System;
using System.Security.Claims;
using System.Text;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;

namespace UiPath.TestManagementHub.WebApiCommon.Service.Impl;

public class ApplicationRoutingService : IApplicationRoutingService
{
    private readonly IHttpContextAccessor _httpContextAccessor;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly BasicConfiguration _basicConfiguration;
    private readonly PlatformConfiguration _platformConfiguration;
    private readonly ILogger<ApplicationRoutingService> _logger;
    private readonly IdentityServerConfiguration _identityServerConfiguration;

    public ApplicationRoutingService(
        IHttpContextAccessor httpContextAccessor,
        IOperationContextAccessor operationContextAccessor,
        IOptions<BasicConfiguration> basicConfiguration,
        IOptions<PlatformConfiguration> platformConfiguration,
        ILogger<ApplicationRoutingService> logger,
        IOptions<IdentityServerConfiguration> identityServerConfiguration
    )
    {
        _httpContextAccessor = httpContextAccessor;
        _operationContextAccessor = operationContextAccessor;
        _basicConfiguration = basicConfiguration.Value;
        _platformConfiguration = platformConfiguration.Value;
        _logger = logger;
        _identityServerConfiguration = identityServerConfiguration.Value;
    }

    public string GetPathBase()
    {
        // Returns an empty string when there is no HTTP context, such as outside a request.
        return _httpContextAccessor.HttpContext?.Request.PathBase.ToString() ?? string.Empty;
    }

    public string GetBackendAbsoluteUrl(string relativeUrl = null)
    {
        string combinedValue = BuildUrl(_basicConfiguration.Endpoint, relativeUrl);
        return combinedValue;
    }

    public string GetFrontendAbsoluteUrl(string relativeUrl = null)
    {
        string combinedValue = BuildUrl(_basicConfiguration.FrontendUrl, relativeUrl);
        return combinedValue;
    }

    /// <summary>
    /// A null url throws. With the gateway off, a url that is not an absolute URI also throws in
    /// IsValidRedirectUrl instead of falling back.
    /// </summary>
    public Uri GetValidRedirectUri(string url)
    {
        var frontendUrl = GetFrontendAbsoluteUrl();
        // Only targets longer than the frontend URL have that URL extended through
        // CombineAsUrlPath before the check. Equal or shorter targets are compared against it
        // unchanged.
        if (url.Length > frontendUrl.Length)
            frontendUrl = frontendUrl.CombineAsUrlPath(string.Empty);

        if (!IsValidRedirectUrl(url, frontendUrl))
        {
            _logger.LogWarning("User {UserId} is trying to redirect to `{url}` which is not a whitelisted uri. FrontendUrl = `{frontendUrl}.",
                _operationContextAccessor.OperationContext?.UserContext?.UserId,
                url,
                frontendUrl);

            return new Uri(frontendUrl);
        }

        return new Uri(url);
    }

    private string BuildUrl(string rootUrl, string relativeUrl = null)
    {
        var sb = new StringBuilder();

        var pathBase = GetPathBase();

        // Gateway mode applies only while BackendUrl is unset. rootUrl is then ignored, so backend
        // and frontend URLs come out identical.
        if (_platformConfiguration.IsGatewayEnabled()
            && _basicConfiguration.BackendUrl == null)
        {
            // building url with hostname instead of defined `Endpoint`
            if (_httpContextAccessor.HttpContext?.Request is not null)
            {
                sb.Append($"{_httpContextAccessor.HttpContext.Request.Scheme}://{_httpContextAccessor.HttpContext.Request.Host}");
            }
            else
            {
                // Without a request, the scheme and host come from the identity authority, and its
                // port and path are dropped.
                var authorityUri = new Uri(_identityServerConfiguration.Authority);
                sb.Append($"{authorityUri.Scheme}://{authorityUri.Host}");
            }
        }
        else
        {
            sb.Append(rootUrl);
        }

        if (!string.IsNullOrWhiteSpace(pathBase))
        {
            sb.Append(pathBase);
        }

        if (!string.IsNullOrWhiteSpace(relativeUrl))
        {
            sb.Append(relativeUrl);
        }

        return sb.ToString();
    }

    private bool IsValidRedirectUrl(string url, string frontendUrl)
    {
        if (_platformConfiguration.IsGatewayEnabled())
        {
            // With the gateway on, the only check is a case-insensitive prefix match on the whole
            // URL string.
            return url.StartsWith(frontendUrl, StringComparison.InvariantCultureIgnoreCase);
        }

        var frontendUri = new Uri(frontendUrl);
        var redirectUri = new Uri(url);

        return IsSchemeSame(redirectUri, frontendUri)
               && IsHostSame(redirectUri, frontendUri)
               && IsPortSame(redirectUri, frontendUri, 443)
               && IsPathValid(redirectUri, frontendUri);
    }

    private static bool IsSchemeSame(Uri redirectUri, Uri frontendUri) =>
        string.Equals(redirectUri.Scheme, frontendUri.Scheme, StringComparison.InvariantCultureIgnoreCase);

    private static bool IsHostSame(Uri redirectUri, Uri frontendUri) =>
        string.Equals(redirectUri.Host, frontendUri.Host, StringComparison.InvariantCultureIgnoreCase);

    /// <summary>
    /// Port -1 on one side matches 443 on the other. For example, 443 against -1 passes, while 8080
    /// against 443 fails.
    /// </summary>
    private static bool IsPortSame(Uri redirectUri, Uri frontendUri, int defaultPort) =>
        redirectUri.Port == frontendUri.Port ||
        (redirectUri.Port == -1 && frontendUri.Port == defaultPort) || (redirectUri.Port == defaultPort && frontendUri.Port == -1);

    /// <summary>
    /// The redirect path must start with the frontend path, ignoring case. For example, /app/tests
    /// passes when the frontend path is /app.
    /// </summary>
    private static bool IsPathValid(Uri redirectUri, Uri frontendUri) =>
        redirectUri.AbsolutePath.StartsWith(frontendUri.AbsolutePath, StringComparison.InvariantCultureIgnoreCase);
}
