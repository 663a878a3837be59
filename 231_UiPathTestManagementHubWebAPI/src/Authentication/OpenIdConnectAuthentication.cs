/*
 * Registers the "oidc" remote sign-in scheme, handled by TMOpenIdConnectHandler, which signs users
 * in through the identity server and hands the result to the TMH.AUTH.COOKIE scheme. The scheme is
 * added with an empty configure delegate, and its named options are filled separately. This lets
 * the options delegate receive the HTTP context accessor, feature flags, platform settings and a
 * logger from DI, which the multi-region backchannel handler needs. The post-configure step then
 * derives the remaining defaults from these options before the scheme is first used.
 */
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.OpenIdConnect;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Generic;
using UiPath.Scheduler.Core.HttpClients;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.WebApiCommon.Authentication;

namespace UiPath.TestManagementHub.WebAPI.Authentication
{
    public static class OpenIdConnectAuthentication
    {
        public static AuthenticationBuilder AddOpenIdConnect(this AuthenticationBuilder builder,
            IConfiguration configuration)
        {
            var basicConfiguration = configuration.GetConfig<BasicConfiguration>();
            var identityServerConfig = configuration.GetConfig<IdentityServerConfiguration>();

            // AddRemoteScheme does not add the framework's OIDC post-configure step, so it is
            // registered here. That step supplies the configuration manager from Authority and the
            // backchannel handler, and it sets ValidAudience to ClientId when ValidAudience is
            // empty. TryAddEnumerable keeps it from being registered twice.
            builder.Services.TryAddEnumerable(
                ServiceDescriptor.Singleton<IPostConfigureOptions<OpenIdConnectOptions>, OpenIdConnectPostConfigureOptions>());

            builder.AddRemoteScheme<OpenIdConnectOptions, TMOpenIdConnectHandler>(
                "oidc",
                "OpenIdConnect",
                options => { });

            // The options name must equal the scheme name "oidc", or the handler would receive
            // unconfigured options.
            builder.Services.AddOptions<OpenIdConnectOptions>("oidc")
                .Configure<IHttpContextAccessor, IFeatureFlagService, Microsoft.Extensions.Options.IOptions<PlatformConfiguration>,
                    Microsoft.Extensions.Logging.ILogger<TmHttpClientHandlerMultiRegionCis>>(
                (options, httpContextAccessor, featureFlagService, platformConfiguration, logger) =>
                {
                    // This name must match a cookie scheme registered under the same name.
                    options.SignInScheme = "TMH.AUTH.COOKIE";
                    options.Authority = identityServerConfig.Authority;
                    options.RequireHttpsMetadata = false;
                    options.CallbackPath = identityServerConfig.CallbackPath;
                    options.ClientId = identityServerConfig.IdentityServerClientId;
                    options.ClientSecret = identityServerConfig.IdentityServerClientSecret;
                    options.ResponseType = identityServerConfig.ResponseType;
                    // With form_post, the identity server posts the response to CallbackPath from
                    // its own site, which is why the cookies below need SameSite None to be sent
                    // back.
                    options.ResponseMode = "form_post";
                    options.SaveTokens = false;
                    options.SignOutScheme = "TMH.AUTH.COOKIE";
                    options.SignedOutRedirectUri = identityServerConfig.SignedOutRedirectUri;
                    options.SignedOutCallbackPath = identityServerConfig.SignedOutCallbackPath;
                    options.SecurityTokenValidator = new UiPathJwtTokenHandler();
                    options.TokenValidationParameters = new()
                    {
                        AuthenticationType = "oidc",
                        ValidAudiences = ValidAudiences(identityServerConfig.IdentityServerClientId)
                    };
                    
                    // Because we connect to the same app from CD3, and we need to perform PKCE, we need
                    // a cookie to store the nonce, and we set it to be available on all browsers
                    options.NonceCookie.SameSite = Microsoft.AspNetCore.Http.SameSiteMode.None;
                    options.CorrelationCookie.SameSite = Microsoft.AspNetCore.Http.SameSiteMode.None;

                    foreach (var scope in identityServerConfig.Scopes)
                    {
                        options.Scope.Add(scope);
                    }

                    // This type is resolved from the request services, hence the scoped
                    // registration below.
                    options.EventsType = typeof(TMOpenIdConnectEvents);

                    options.BackchannelHttpHandler = new TmHttpClientHandlerMultiRegionCis(basicConfiguration, httpContextAccessor, platformConfiguration, logger);
                });

            builder.Services.AddScoped<TMOpenIdConnectEvents>();

            return builder;
        }

        /// <summary>
        /// Adds the lowercase client id as an extra audience only when it differs from the
        /// original. For example, "TestHub" yields ["testhub"], while "testhub" yields null, which
        /// leaves only the ValidAudience that post-configure fills from ClientId.
        /// </summary>
        private static IEnumerable<string> ValidAudiences(string clientId)
        {
            string lowerCaseClientId = clientId.ToLower();
            if(lowerCaseClientId != clientId)
            {
                return [lowerCaseClientId];
            }

            return null;
        }
    }
}
