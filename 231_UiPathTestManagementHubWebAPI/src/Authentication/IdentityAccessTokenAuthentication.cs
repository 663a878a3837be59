/*
 * Registers the "Bearer" JWT scheme for user access tokens. UserTokenHandler is the only
 * validator, and it checks the signing key, the issuer and one of three audiences. Signing keys
 * and metadata are fetched from the configured authority through a TmHttpClientHandler built from
 * the basic configuration. Token and challenge events go to TMJwtBearerEvents, which is resolved
 * from DI for each request.
 */
using System;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.WebApiCommon.Authentication;

namespace UiPath.TestManagementHub.WebAPI.Authentication
{
    public static class IdentityAccessTokenAuthentication
    {
        /// <summary>
        /// One of the three accepted audiences, listed beside both spellings of "TestManager".
        /// </summary>
        private const string deprecatedIdentityServerAudience = "testmanagerapi";

        public static AuthenticationBuilder AddIdentityAccessToken(
            this AuthenticationBuilder builder,
            IConfiguration configuration)
        {
            var basicConfiguration = configuration.GetConfig<BasicConfiguration>();
            var identityServerConfig = configuration.GetConfig<IdentityServerConfiguration>();
            var userConfiguration = configuration.GetConfig<UserConfiguration>();
            var platformConfiguration = configuration.GetConfig<PlatformConfiguration>();

            builder.AddJwtBearer("Bearer", options =>
            {
                options.Authority = identityServerConfig.Authority;
                options.RequireHttpsMetadata = false;
                options.SaveToken = true;

                // Clearing the list first and then setting UseSecurityTokenValidators makes the
                // handler run this validator list instead of its default token handlers, so
                // UserTokenHandler is the only validator.
                options.SecurityTokenValidators.Clear();
                options.UseSecurityTokenValidators = true;
                options.SecurityTokenValidators.Add(new UserTokenHandler());

                options.TokenValidationParameters = new TokenValidationParameters
                {
                    ValidateIssuerSigningKey = true,
                    ValidateIssuer = true,
                    ValidateAudience = true,
                    ValidAudiences =  [
                        deprecatedIdentityServerAudience,
                        "TestManager",
                        "TestManager".ToLower()
                    ],
                    AuthenticationType = "Bearer"
                };

                options.EventsType = typeof(TMJwtBearerEvents);

                // This reads the Authority assigned above, so it must stay after that assignment;
                // an authority X gives the WWW-Authenticate value Bearer realm="X".
                options.Challenge = $@"Bearer realm=""{options.Authority}""";

                options.BackchannelHttpHandler = new TmHttpClientHandler(basicConfiguration);
            });

            // The type must be registered because EventsType is resolved from the request
            // services; without it the handler cannot build its events.
            builder.Services.AddScoped<TMJwtBearerEvents>();

            return builder;
        }
    }
}
