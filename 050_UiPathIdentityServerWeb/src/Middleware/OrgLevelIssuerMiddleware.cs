/*
 * Middleware that can replace the request's PathBase with an organization-specific value for token
 * requests before later middleware runs. The rewrite happens only when a targeted flag is on for
 * the current scale unit, the path is /connect/token, and the helper service supports the client.
 * The request must also come from a standard URL, carry the internal account id header, and have
 * the same flag enabled for that partition. Errors are logged and the request continues with its
 * PathBase unchanged.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;
using UiPath.IdentityServer.Application.FeatureFlags;
using UiPath.IdentityServer.Application.ResponseHandling;
using UiPath.IdentityServer.Application.Services;
using UiPath.IdentityServer.Application.Settings;
using UiPath.Platform.Logging.Abstractions;

namespace UiPath.IdentityServer.Web.Middleware;

public class OrgLevelIssuerMiddleware
{
    private readonly RequestDelegate _next;
    private readonly IUiPathLogger<OrgLevelIssuerMiddleware> _logger;

    public OrgLevelIssuerMiddleware(RequestDelegate next, IUiPathLogger<OrgLevelIssuerMiddleware> logger)
    {
        _next = next;
        _logger = logger;
    }

    public async Task InvokeAsync(HttpContext httpContext, ITargetedFeatureFlagService targetedFeatureFlagService, 
        IOptionsSnapshot<AppSettings> appSettings, OrgLevelIssuerHelperService orgLevelIssuerHelperService)
    {
        try
        {
            // The configured web server path base is passed in so the helper can build the
            // organization-specific URL from it.
            await BuildOrganizationSpecificUrlAsync(targetedFeatureFlagService, httpContext, appSettings.Value.WebServer.PathBase, orgLevelIssuerHelperService);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Failed to build org specific issuer through middleware.");
        }

        await _next(httpContext);
    }

    private async Task BuildOrganizationSpecificUrlAsync(ITargetedFeatureFlagService targetedFeatureFlagService, HttpContext httpContext, string basePath, OrgLevelIssuerHelperService orgLevelIssuerHelperService)
    {
        // Because of the && ordering, the async client lookup runs only for token requests when
        // the scale-unit flag is already on.
        if (targetedFeatureFlagService.IsFeatureEnabledForCurrentScaleUnitId("EnableOrganizationLevelIssuerMiddleware", defaultValue: false)
            && httpContext.Request.Path == "/connect/token"
            && await orgLevelIssuerHelperService.IsClientIdSupportedForOrgLevelAuthorityAsync(httpContext))
        {
            if (UiPathStandardUrlHelper.IsTheRequestFromStandardUrl(httpContext)
            && UiPathStandardUrlHelper.TryGetUiPathInternalAccountIdHeader(httpContext, out var partitionId)
            && targetedFeatureFlagService.IsFeatureEnabledForPartitionId("EnableOrganizationLevelIssuerMiddleware", partitionId, defaultValue: false))
            {
                var pathBase = httpContext.Request.PathBase;
                var pathBaseOrgSpecific = UiPathStandardUrlHelper.BuildUiPathStandardUrl(pathBase.ToString(), partitionId, basePath);
                _logger.LogInformation("Updated to organization specific issuer Uri: {orgIssuerUri}.", pathBaseOrgSpecific.AsNotPii());
                // This must happen before _next, so that downstream handlers read the rewritten
                // PathBase.
                httpContext.Request.PathBase = new PathString(pathBaseOrgSpecific);
            }
        }
    }
}
