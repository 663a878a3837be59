/*
 * Applies two request rewrites before calling the next handler. When the XForwardedPathBase option
 * is on and the caller's address passes the proxy check, the forwarded base path moves from Path
 * into PathBase. When the platform gateway is enabled, it fills the operation context's account
 * and tenant from internal X-UiPath headers or configured defaults. It then copies the resulting
 * keys into telemetry properties. The work is synchronous, and the method returns the next
 * delegate's task.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using UiPath.Platform.Telemetry.Abstractions;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.WebApiCommon.Telemetry;

namespace UiPath.TestManagementHub.WebApiCommon.Middleware;

public class UiForwardedHeadersMiddleware
{
    private readonly Microsoft.AspNetCore.Http.RequestDelegate _next;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly UiForwardedHeadersOptions _options;
    private readonly BasicConfiguration _basicConfig;
    private readonly PlatformConfiguration _platformConfig;
    private readonly ILogger<UiForwardedHeadersMiddleware> _logger;

    /// <summary>
    /// These headers are read only when the gateway is enabled.
    /// </summary>
    const string XUiPathInternalAccountIdKey = "X-UiPath-Internal-AccountId";
    const string XUiPathInternalTenantIdKey = "X-UiPath-Internal-TenantId";
    const string XUiPathInternalAccountNameKey = "X-UiPath-Internal-AccountName";
    const string XUiPathInternalTenantNameKey = "X-UiPath-Internal-TenantName";

    public UiForwardedHeadersMiddleware(
        Microsoft.AspNetCore.Http.RequestDelegate next,
        IOperationContextAccessor operationContextAccessor,
        IOptions<UiForwardedHeadersOptions> options,
        IOptions<BasicConfiguration> basicConfig,
        IOptions<PlatformConfiguration> platformConfig,
        ILogger<UiForwardedHeadersMiddleware> logger)
    {
        _next = next;
        _operationContextAccessor = operationContextAccessor;
        _options = options.Value;
        _basicConfig = basicConfig.Value;
        _platformConfig = platformConfig.Value;
        _logger = logger;
    }

    /// <summary>
    /// ITmhTelemetry arrives as an InvokeAsync parameter, so it is resolved per request, while
    /// constructor dependencies are fixed when the middleware is built.
    /// </summary>
    public Task InvokeAsync(Microsoft.AspNetCore.Http.HttpContext context, ITmhTelemetry telemetry)
    {
        ApplyUiForwardedHeaders(context, telemetry);
        return _next(context);
    }

    private void ApplyUiForwardedHeaders(Microsoft.AspNetCore.Http.HttpContext context, ITmhTelemetry telemetry)
    {
        // The options class strips this flag before handing flags to ASP.NET, so only this
        // middleware acts on it.
        if (_options.ForwardedHeaders.HasFlag(UiForwardedHeaders.XForwardedPathBase))
        {
            // Do not trust the header coming from an unknown proxy
            IPAddress remoteIp = context.Connection.RemoteIpAddress;
            // With no KnownProxies or KnownNetworks configured, any non-null remote address is
            // accepted; a null address is always rejected.
            if (remoteIp == null || (_options.KnownProxies.Any() || _options.KnownNetworks.Any()) && !CheckKnownAddress(remoteIp))
            {
                // The request still continues. Only the path rewrite is skipped.
                _logger.LogDebug($"Unknown proxy: {remoteIp}");
            }
            else
            {
                // Check and set base path
                if (context.Request.Headers.TryGetValue("X-Forwarded-PathBase", out var sanitizedBase))
                {
                    // Trailing slashes are trimmed so the base matches whole segments. Example:
                    // header '/tmh/' with Path '/tmh/api/x' gives PathBase '/tmh' and Path
                    // '/api/x'.
                    var path = sanitizedBase.ToString().TrimEnd('/');

                    // Strip the specified base path from the Path if it exists
                    if (context.Request.Path.StartsWithSegments(path, out var remainder, out var value))
                    {
                        context.Request.Path = value;
                    }

                    // PathBase is overwritten even when Path does not start with the base, and in
                    // that case Path stays unchanged.
                    context.Request.PathBase = path;
                }
            }
        }

        if (_platformConfig.IsGatewayEnabled())
        {
            // The configured defaults apply when either id header is missing.
            Guid? userAccountId = _platformConfig.DefaultAccountKey;
            Guid? userTenantId = _platformConfig.DefaultTenantKey;
            string userAccountName = _platformConfig.DefaultAccountName;
            string userTenantName = _platformConfig.DefaultTenantName;

            // Both id headers must be present to override the defaults. The name headers are then
            // read too, and a missing name becomes null rather than the configured default.
            if (context.Request.Headers.TryGetValue(XUiPathInternalAccountIdKey, out var accountId)
            && context.Request.Headers.TryGetValue(XUiPathInternalTenantIdKey, out var tenantId))
            {
                // An unparsable id becomes default(Guid), not the configured key.
                userAccountId = Guid.TryParse(accountId.ToString(), out var parsedAccountId) ? parsedAccountId : default(Guid);
                userTenantId = Guid.TryParse(tenantId.ToString(), out var parsedTenantId) ? parsedTenantId : default(Guid);
                userAccountName = context.Request.Headers.TryGetValue(XUiPathInternalAccountNameKey, out var accountName) ? accountName.ToString() : null;
                userTenantName = context.Request.Headers.TryGetValue(XUiPathInternalTenantNameKey, out var tenantName) ? tenantName.ToString() : null;
            }

            _operationContextAccessor.OperationContext
                .WithAccount(userAccountId, userAccountName)
                .WithTenant(userTenantId, userTenantName);

            // Values are read back from the operation context, so telemetry gets whatever keys it
            // holds after the update, and a null key gives a null property.
            telemetry.CurrentContext.Properties["CloudOrganizationId"] = _operationContextAccessor.OperationContext.AccountKey?.ToString();
            telemetry.CurrentContext.Properties["CloudTenantId"] = _operationContextAccessor.OperationContext.TenantKey?.ToString();
        }
    }

    private bool CheckKnownAddress(IPAddress address)
    {
        if (address.IsIPv4MappedToIPv6)
        {
            var mappedAddress = address.MapToIPv4();
            if (CheckKnownAddress(mappedAddress))
            {
                return true;
            }
        }

        // Matches exact proxy addresses first, then containment in each configured network range.
        if (_options.KnownProxies.Contains(address))
        {
            return true;
        }

        foreach (var network in _options.KnownNetworks)
        {
            if (network.Contains(address))
            {
                return true;
            }
        }

        return false;
    }
}
