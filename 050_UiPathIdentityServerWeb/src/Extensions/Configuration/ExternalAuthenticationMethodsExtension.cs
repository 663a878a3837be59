/*
 * Registers external authentication schemes at startup from the identity providers stored for the
 * host partition, plus a fixed JWT bearer scheme. Each scheme is added through SafeAdd, so a
 * failing provider is logged and recorded under its scheme name without stopping the others. The
 * collected messages are written to the provider load exception store in the finally block. They
 * are saved even when loading the provider list itself fails.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.IdentityModel.Tokens;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Authentication.Windows;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Web.Extensions.Authentication;
using UiPath.IdentityServer.Web.Extensions.Configuration;
using UiPath.IdentityServer.Web.Services.Abstractions;

namespace UiPath.IdentityServer.Web.Extensions.Configuration
{
    public static class ExternalAuthenticationMethodsExtension
    {
        internal static async Task<AuthenticationBuilder> AddAuthenticationMethodsAsync(this AuthenticationBuilder builder, IServiceProvider serviceProvider, AppSettings appSettings)
        {
            Dictionary<string, string> exceptions = new Dictionary<string, string>();
            var logger = serviceProvider.GetRequiredService<ILogger<Startup>>();

            // The store is resolved outside the try block because the finally block needs it. A
            // failure here propagates to the caller.
            var cache = serviceProvider.GetRequiredService<IExternalIdentityProviderLoadExceptionStore>();
            try
            {
                var identityRepository = serviceProvider.GetRequiredService<IExternalIdentityProviderService>();

                // The OpenID Connect scheme depends only on an active "oidc" provider existing, so
                // it is added before the partition's provider list is read.
                await SafeAdd(() => AddMultiTenantOpenIdConnectAsync(builder, appSettings, identityRepository), IdentityConstants.ExternalScheme, exceptions, logger);

                // A failure here skips every scheme below and lands in the outer catch. Schemes
                // that were already added stay registered.
                var providers = await identityRepository.GetHostPartitionActiveExternalIdentityProvidersAsync();

                // These lambdas return nothing, so the synchronous SafeAdd overload runs them and
                // nothing here is awaited.
                SafeAdd(() => AddAzureAd(builder, providers), "AzureAD", exceptions, logger);
                SafeAdd(() => AddWindows(builder, providers), "Windows.Scheme", exceptions, logger);
                SafeAdd(() => AddSaml2(builder, serviceProvider, providers), "Saml2", exceptions, logger);
                SafeAdd(() => AddGoogle(builder, providers), "google", exceptions, logger);
            }
            catch (Exception ex)
            {
                logger.LogError(ex, "An error occurred during initialization of authentication methods");
            }

            finally
            {
                await cache.SetProviderExceptionAsync(exceptions);
            }
            return builder;
        }

        internal static AuthenticationBuilder AddJwtBearerMethodAsync(this AuthenticationBuilder builder, IConfiguration Configuration)
        {
            builder.AddJwtBearer("Auth0", options => {
                options.Authority = Configuration.GetValue<string>("Idp-Auth0-Authority");
                options.RequireHttpsMetadata = false;
                // The audience is checked once Idp-Auth0-Audience names it; a deployment that does
                // not set it keeps accepting the authority's tokens as before.
                var audience = Configuration.GetValue<string>("Idp-Auth0-Audience");
                // Replacing the whole parameters object leaves the issuer, lifetime and
                // signing-key checks at their TokenValidationParameters defaults, with the keys
                // taken from the authority's metadata.
                options.TokenValidationParameters = new TokenValidationParameters()
                {
                    ValidateAudience = !string.IsNullOrEmpty(audience),
                    ValidAudience = audience
                };
            });

            return builder;
        }

        private static void AddGoogle(AuthenticationBuilder builder, IEnumerable<ExternalIdentityProvider> providers)
        {
            // Only the first provider whose scheme matches, ignoring case, is used. Any later
            // matches are ignored, and the same first-match rule applies to Saml2 and AzureAD.
            var provider = providers.FirstOrDefault(p => p.AuthenticationScheme.Equals("google", StringComparison.OrdinalIgnoreCase));
            if (provider != null)
            {
                builder.AddGoogleAuth(provider.ClientId, provider.ClientSecret);
            }
        }

        private static void AddSaml2(AuthenticationBuilder builder, IServiceProvider serviceProvider, IEnumerable<ExternalIdentityProvider> providers)
        {
            ExternalIdentityProvider provider = providers.FirstOrDefault(p => p.AuthenticationScheme.Equals("Saml2", StringComparison.OrdinalIgnoreCase));

            if (provider != null)
            {
                builder.AddSaml2(serviceProvider, provider);
            }
        }

        private static void AddWindows(AuthenticationBuilder builder, IEnumerable<ExternalIdentityProvider> providers)
        {
            // Windows authentication needs no provider settings, so any matching entry is enough
            // to add it.
            bool isWindowsAuthScheme = providers.Any(p => p.AuthenticationScheme.Equals("Windows.Scheme", StringComparison.OrdinalIgnoreCase));
            if (isWindowsAuthScheme)
            {
                builder.AddWindows();
            }
        }

        private static void AddAzureAd(AuthenticationBuilder builder, IEnumerable<ExternalIdentityProvider> providers)
        {
            ExternalIdentityProvider provider = providers.FirstOrDefault(p => p.AuthenticationScheme.Equals("AzureAD", StringComparison.OrdinalIgnoreCase));
            if (provider != null)
            {
                builder.AddAzureAD(provider.Authority, provider.ClientId, provider.ClientSecret);
            }
        }

        private static async Task AddMultiTenantOpenIdConnectAsync(AuthenticationBuilder builder, AppSettings appSettings, IExternalIdentityProviderService identityRepository)
        {
            var provider = await identityRepository.GetFirstActiveOrDefaultAsync("oidc");

            if (provider != null)
            {
                // The provider record only decides whether the scheme is added. Its settings come
                // from appSettings, not from the record.
                builder.AddUiPathMultiTenantOpenIdConnect(appSettings);
            }
        }

        private static async Task SafeAdd(Func<Task> action, string scheme, Dictionary<string, string> exceptions, ILogger<Startup> logger)
        {
            try
            {
                // Awaiting inside the try block makes asynchronous failures land in the catch
                // instead of escaping with the task.
                await action();
            }
            catch (Exception ex)
            {
                HandleException(scheme, exceptions, logger, ex);
            }
        }

        private static void SafeAdd(Action action, string scheme, Dictionary<string, string> exceptions, ILogger<Startup> logger)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                HandleException(scheme, exceptions, logger, ex);
            }
        }

        private static void HandleException(string scheme, Dictionary<string, string> exceptions, ILogger<Startup> logger, Exception ex)
        {
            logger.LogError(ex, "An exception occurred while loading {providerScheme} external identity provider", scheme);
            // The dictionary is keyed by scheme name. If the same scheme were recorded twice, Add
            // would throw from inside the catch, and that exception would reach the caller's outer
            // catch.
            exceptions.Add(scheme, ex.Message);
        }
    }
}
