/*
 * Middleware that, before handing the request on, gathers the organization id, tenant id and
 * request host into the request's telemetry context, the same context
 * AppInsightsTelemetryInitializer reads through GetContext. Route values are only present if
 * routing has already run for the request, so its place in the pipeline decides whether route ids
 * are seen or only headers. Any failure while building the context is logged and the request still
 * continues.
 */
using System;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Logging;

namespace UiPath.Platform.Telemetry.AspNetCore;

/// <summary>
/// Automatically adds organization and tenant Ids into the telemetry context based on routing.
/// </summary>
public sealed class RoutingContextMiddleware
{
    private readonly RequestDelegate _next;
    private readonly ILogger<RoutingContextMiddleware> _logger;

    public RoutingContextMiddleware(RequestDelegate next, ILogger<RoutingContextMiddleware> logger)
    {
        _next = next;
        _logger = logger;
    }

    public async Task InvokeAsync(HttpContext httpContext)
    {
        // Runs before the rest of the pipeline so telemetry emitted further down already sees
        // these properties.
        TryAddRoutingContext(httpContext);
        await _next(httpContext);
    }

    private void TryAddRoutingContext(HttpContext httpContext)
    {
        try
        {
            // Reusing an existing context keeps properties set earlier in the pipeline.
            var telemetryContext = httpContext.GetContext() ?? new TelemetryContext();

            var orgId = GetOrgIdFromHttpContext(httpContext);
            var tenantId = GetTenantIdFromHttpContext(httpContext);
            var url = httpContext?.Request?.Host.Value;

            if (!string.IsNullOrEmpty(orgId))
            {
                telemetryContext.Properties["OrganizationId"] = orgId;
            }
            if (!string.IsNullOrEmpty(tenantId))
            {
                telemetryContext.Properties["TenantId"] = tenantId;
            }
            if (!string.IsNullOrEmpty(url))
            {
                telemetryContext.Properties["Url"] = url;
            }

            // Stores the context back even when it was reused, which covers the newly created
            // case.
            httpContext.SetContext(telemetryContext);
        }
        catch (Exception ex)
        {
            // Swallowed so a telemetry problem never fails the request; _next still runs
            // afterwards.
            _logger.LogError(ex, "Failed to set the Routing AppInsights context.");
        }
    }

    private string GetOrgIdFromHttpContext(HttpContext httpContext)
    {
        // The header is the fallback: a route organizationId wins, then organizationGuid, then the
        // header, e.g. header "a" with route organizationId "b" yields "b".
        var taggedOrgId = httpContext?.Request?.Headers?["X-UiPath-Internal-AccountId"];

        if (httpContext.GetRouteValue("organizationId") is string orgIdParam && !string.IsNullOrEmpty(orgIdParam))
        {
            taggedOrgId = orgIdParam;
        }
        else if (httpContext.GetRouteValue("organizationGuid") is string orgGuidParam && !string.IsNullOrEmpty(orgGuidParam))
        {
            taggedOrgId = orgGuidParam;
        }

        // Null only when the header lookup itself yielded nothing; the caller still tests for
        // empty.
        return taggedOrgId.HasValue ? (string)taggedOrgId.Value : null;
    }

    private string GetTenantIdFromHttpContext(HttpContext httpContext)
    {
        // Same precedence as for the organization, with a single route key tenantId over the
        // header.
        var taggedTenantId = httpContext?.Request?.Headers?["X-UiPath-Internal-TenantId"];

        if (httpContext.GetRouteValue("tenantId") is string tenantIdParam && !string.IsNullOrEmpty(tenantIdParam))
        {
            taggedTenantId = tenantIdParam;
        }

        return taggedTenantId.HasValue ? (string)taggedTenantId.Value : null;
    }
}
