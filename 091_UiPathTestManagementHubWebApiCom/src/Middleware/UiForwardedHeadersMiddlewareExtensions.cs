/*
 * Registers forwarded-header handling in the pipeline. Both overloads reject null arguments, and
 * the Action overload builds fresh options and delegates to the other. The main overload adds two
 * conditional branches: ASP.NET's forwarded-headers middleware with the given options followed by
 * UiForwardedHeadersMiddleware, or a branch handling X-Forwarded-For alone.
 * IsProxyIntegrationEnabled returns true, so every request takes the first branch.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using System;
using Microsoft.Extensions.Options;
using Microsoft.AspNetCore.HttpOverrides;

namespace UiPath.TestManagementHub.WebApiCommon.Middleware;

public static class UiForwardedHeadersMiddlewareExtensions
{
    public static IApplicationBuilder UseUiForwardedHeaders(this IApplicationBuilder builder, UiForwardedHeadersOptions options)
    {
        if (builder == null)
        {
            throw new ArgumentNullException(nameof(builder));
        }

        if (options == null)
        {
            throw new ArgumentNullException(nameof(options));
        }

        // Options.Create wraps this same options instance, so the custom middleware sees the
        // flags, proxies and networks that UseForwardedHeaders uses.
        builder.UseWhen(
            context => IsProxyIntegrationEnabled(context),
            app => app.UseForwardedHeaders(options).UseMiddleware<UiForwardedHeadersMiddleware>(Microsoft.Extensions.Options.Options.Create(options)));

        // This branch handles only X-Forwarded-For, which updates the connection's remote address.
        // It is never selected while the predicate returns true.
        builder.UseWhen(
            context => !IsProxyIntegrationEnabled(context),
            app => app.UseForwardedHeaders(new ForwardedHeadersOptions
            {
                ForwardedHeaders = ForwardedHeaders.XForwardedFor // for request remote ip-address
            }));

        return builder;
    }

    public static IApplicationBuilder UseUiForwardedHeaders(this IApplicationBuilder builder, Action<UiForwardedHeadersOptions> optionsAction)
    {
        if (builder == null)
        {
            throw new ArgumentNullException(nameof(builder));
        }

        if (optionsAction == null)
        {
            throw new ArgumentNullException(nameof(optionsAction));
        }

        UiForwardedHeadersOptions options = new UiForwardedHeadersOptions();
        optionsAction.Invoke(options);

        return UseUiForwardedHeaders(builder, options);
    }

    private static bool IsProxyIntegrationEnabled(HttpContext context)
    {
        return true;
    }
}
