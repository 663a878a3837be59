/*
 * Registers a Windows sign-in scheme with ASP.NET Core. The short overload uses the default
 * scheme, display name and callback path. The full overload adds a post-configure step that fills
 * in state protection, turns off IIS automatic authentication, and registers WindowsHandler under
 * the given scheme.
 */
using System;
using UiPath.IdentityServer.Authentication.Windows;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;

namespace UiPath.IdentityServer.Authentication.Windows
{
    public static class WindowsExtensions
    {
        public static AuthenticationBuilder AddWindows(this AuthenticationBuilder builder)
            => builder.AddWindows(
                WindowsDefaults.AuthenticationScheme, WindowsDefaults.DisplayName,
                options =>
                {
                    options.CallbackPath = WindowsDefaults.CallbackPath;
                });

        public static AuthenticationBuilder AddWindows(
            this AuthenticationBuilder builder,
            string authenticationScheme,
            string displayName,
            Action<WindowsOptions> configureOptions)
        {
            // TryAddEnumerable keeps one post-configurer even if AddWindows runs for several
            // schemes; it still applies to every named WindowsOptions.
            builder.Services.TryAddEnumerable(
                ServiceDescriptor.Singleton<IPostConfigureOptions<WindowsOptions>, WindowsPostConfigureOptions>());


            builder.Services.Configure<IISServerOptions>(iis =>
            {
                // Without automatic sign-in, IIS leaves the request user alone until the handler
                // asks for the IIS scheme.
                iis.AutomaticAuthentication = false;
                iis.AuthenticationDisplayName = WindowsDefaults.DisplayName;
            });

            return builder.AddScheme<WindowsOptions, WindowsHandler>(authenticationScheme, displayName, configureOptions);
        }
    }
}
