using System;
using System.Security.Claims;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Security;

namespace UiPath.TestManagementHub.WebApiCommon.Middleware;

/// <summary>
/// The request's operation context: a fresh one at the start of each request, then, once the
/// caller is authenticated, its user, tenant and the route's project.
/// </summary>
public static class OperationContextMiddlewareExtensions
{
    /// <summary>
    /// Gives each request its own operation context, cancelled when the request is aborted.
    /// </summary>
    public static IApplicationBuilder UseRequestOperationContext(this IApplicationBuilder app)
    {
        return app.Use(async (context, next) =>
        {
            var accessor = context.RequestServices.GetRequiredService<IOperationContextAccessor>();
            accessor.OperationContext = new OperationContext().WithCancellationToken(context.RequestAborted);
            await next();
        });
    }

    /// <summary>
    /// For an authenticated caller: the user of the hub's claims, the tenant of the "tm.tid" claim
    /// (where the request did not bring one already) and the "projectId" route value.
    /// </summary>
    public static IApplicationBuilder UseApiAuthenticatedOperationContext(this IApplicationBuilder app)
    {
        return app.Use(async (context, next) =>
        {
            var user = context.User;
            if (user?.Identity?.IsAuthenticated == true)
            {
                var operationContext = context.RequestServices.GetRequiredService<IOperationContextAccessor>().OperationContext;
                operationContext.WithUser(user);

                if (operationContext.TenantKey == null && Guid.TryParse(user.FindFirstValue(TMHClaims.ClaimTmhTenant), out var tenantKey))
                {
                    operationContext.WithTenantId(tenantKey);
                }

                if (Guid.TryParse(context.GetRouteValue("projectId")?.ToString(), out var projectId))
                {
                    operationContext.WithProject(projectId);
                }
            }

            await next();
        });
    }
}
