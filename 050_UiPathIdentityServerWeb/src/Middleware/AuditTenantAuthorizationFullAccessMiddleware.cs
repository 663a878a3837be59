/*
 * Middleware that, when the EnableAuditScopeUsage flag is on, logs clients involved with the
 * TenantAuthorizationFullAccess scope before passing the request on. It first checks whether the
 * request is a form POST to /connect/token asking for that scope. Only if it is not does it decode
 * any bearer token and log a client whose token from the configured issuer carries the scope. Any
 * exception during this logging is reduced to a warning, so the pipeline always continues to the
 * next delegate.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.FeatureFlags;
using UiPath.IdentityServer.Application.Helpers;
using UiPath.Platform.Logging.Abstractions;

namespace UiPath.IdentityServer.Web.Middleware;

public class AuditTenantAuthorizationFullAccessMiddleware
{
    private readonly RequestDelegate _next;
    private readonly IUiPathLogger<AuditTenantAuthorizationFullAccessMiddleware> _logger;
    /// <summary>
    /// Issuer a decoded bearer token must match exactly before its use is logged.
    /// </summary>
    public string _validIssuer;

    public AuditTenantAuthorizationFullAccessMiddleware(RequestDelegate next,
        IUiPathLogger<AuditTenantAuthorizationFullAccessMiddleware> logger,
        string validIssuer)
    {
        _next = next;
        _logger = logger;
        _validIssuer = validIssuer;
    }

    public async Task InvokeAsync(HttpContext httpContext,
        IOptionsSnapshot<IdentityFeatureFlags> featureFlags)
    {
        // The options snapshot is per request, so the flag can change between requests without a
        // restart.
        if (!featureFlags.Value.EnableAuditScopeUsage)
        {
            await _next(httpContext);
            return;
        }

        try
        {
            // A token request that asked for the scope is logged once and is not also inspected
            // for a bearer header.
            if (!LogRequestsAskingForToken(httpContext))
            {
                LogRequestsUsingTheToken(httpContext);
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to log the client asking for TenantAuthorizationFullAccess.");
        }

        await _next(httpContext);
    }

    private bool LogRequestsAskingForToken(HttpContext httpContext)
    {
        if (httpContext.Request.Method.Equals("POST")
            && httpContext.Request.Path.Equals("/connect/token")
            && httpContext.Request.HasFormContentType)
        {
            // The match is a substring test on the raw scope value, so the scope is found in a
            // space-separated list such as "openid TenantAuthorizationFullAccess".
            if (httpContext.Request.Form.TryGetValue("client_id", out var clientId)
                && httpContext.Request.Form.TryGetValue("scope", out var scopes)
                && scopes.ToString().Contains("TenantAuthorizationFullAccess"))
            {
                _logger.LogInformation("Client {client} has asked for TenantAuthorizationFullAccess",
                    clientId.ToString().AsNotPii());
                return true;
            }
        }
        return false;
    }
    private void LogRequestsUsingTheToken(HttpContext httpContext)
    {
        if (httpContext.Request.Headers.TryGetValue("Authorization", out var authorization))
        {
            // Values shorter than the seven-character "Bearer " prefix are ignored; for "Bearer
            // abc" the substring from index 7 yields "abc".
            if (authorization.ToString().Length < "Bearer ".Length)
            {
                return;
            }
            // Decoding a malformed value throws, and that exception is caught and logged as a
            // warning in InvokeAsync.
            var jwtToken = new JwtSecurityToken(authorization.ToString().Substring("Bearer ".Length));
            if (jwtToken.Issuer != null
                && jwtToken.Issuer.Equals(_validIssuer)
                && ClaimHelper.IsScopePresentInClaims(jwtToken.Claims, "TenantAuthorizationFullAccess"))
            {
                var clientId = ClaimHelper.GetClientId(jwtToken.Claims);

                _logger.LogInformation("Client {client} has used token with TenantAuthorizationFullAccess with url {pathbase}{path} and method {method}",
                    clientId.AsNotPii(),
                    httpContext.Request.PathBase.AsNotPii(),
                    httpContext.Request.Path.AsNotPii(),
                    httpContext.Request.Method.AsNotPii());
            }
        }
    }
}
