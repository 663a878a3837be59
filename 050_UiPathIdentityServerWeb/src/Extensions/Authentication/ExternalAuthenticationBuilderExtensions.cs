using System;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.IdentityModel.Protocols.OpenIdConnect;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Common;

namespace UiPath.IdentityServer.Web.Extensions.Authentication
{
    /// <summary>
    /// The external sign-in schemes that the host partition's providers turn on. Each signs in to
    /// the external cookie, from which the external identity controller maps the user.
    /// </summary>
    public static class ExternalAuthenticationBuilderExtensions
    {
        public static AuthenticationBuilder AddGoogleAuth(this AuthenticationBuilder builder, string clientId, string clientSecret)
        {
            return builder.AddGoogle(AuthConstants.GoogleAuthenticationScheme, AuthConstants.GoogleDisplayName, options =>
            {
                options.SignInScheme = IdentityConstants.ExternalScheme;
                options.ClientId = clientId;
                options.ClientSecret = clientSecret;
            });
        }

        public static AuthenticationBuilder AddAzureAD(this AuthenticationBuilder builder, string authority, string clientId, string clientSecret)
        {
            return builder.AddOpenIdConnect(AuthConstants.AzureADAuthenticationScheme, AuthConstants.AzureAdDisplayName, options =>
            {
                options.SignInScheme = IdentityConstants.ExternalScheme;
                options.SignOutScheme = IdentityConstants.ApplicationScheme;
                options.Authority = authority;
                options.ClientId = clientId;
                options.ClientSecret = clientSecret;
                options.ResponseType = OpenIdConnectResponseType.IdToken;
                options.CallbackPath = "/signin-oidc-azuread";
                options.SignedOutCallbackPath = "/signout-callback-oidc-azuread";
                options.Scope.Add("email");
            });
        }

        /// <summary>
        /// One "oidc" scheme for the OpenID Connect providers of every tenant: the provider's
        /// authority, client, secret and logout address travel in the authentication properties
        /// (OpenId_* items) of the challenge and sign-out, and come back in the state.
        /// </summary>
        public static AuthenticationBuilder AddUiPathMultiTenantOpenIdConnect(this AuthenticationBuilder builder, AppSettings appSettings)
        {
            var settings = appSettings.MultiTenantOpenId ?? new MultiTenantOpenId();
            builder.Services.AddHttpContextAccessor();
            builder.Services.TryAddSingleton(provider => new MultiTenantOpenIdConnectConfigurationManager(
                provider.GetRequiredService<IHttpContextAccessor>(),
                TimeSpan.FromMinutes(settings.OptionsCacheExpirationInMinutes ?? 24 * 60)));

            builder.AddRemoteScheme<OpenIdConnectOptions, MultiTenantOpenIdConnectHandler>(
                MultiTenantOpenIdConnectConstants.MultiTenantAuthenticationScheme, "OpenID Connect", options =>
                {
                    options.SignInScheme = IdentityConstants.ExternalScheme;
                    options.SignOutScheme = IdentityConstants.ApplicationScheme;
                    // The real client id is the provider's, set on each message; this one only
                    // satisfies the options' own check.
                    options.ClientId = MultiTenantOpenIdConnectConstants.MultiTenantAuthenticationScheme;
                    options.ResponseType = settings.ResponseType;
                    options.SaveTokens = settings.SaveTokens;
                    options.GetClaimsFromUserInfoEndpoint = settings.GetClaimsFromUserInfoEndpoint;
                    options.TokenValidationParameters.ValidateAudience = false;
                    options.Scope.Add("email");
                    options.Events = MultiTenantOpenIdConnectHandler.CreateEvents();
                });
            builder.Services.AddOptions<OpenIdConnectOptions>(MultiTenantOpenIdConnectConstants.MultiTenantAuthenticationScheme)
                .Configure<MultiTenantOpenIdConnectConfigurationManager>((options, manager) => options.ConfigurationManager = manager);
            builder.Services.TryAddEnumerable(ServiceDescriptor.Singleton<Microsoft.Extensions.Options.IPostConfigureOptions<OpenIdConnectOptions>, OpenIdConnectPostConfigureOptions>());
            return builder;
        }
    }
}
