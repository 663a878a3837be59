using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.IdentityModel.Tokens;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Security;

namespace UiPath.TestManagementHub.WebAPI.Authentication
{
    /// <summary>
    /// The hub's sign-in schemes and authorization policies, under the names that the attributes
    /// and the authentication events use (<see cref="TMHAuthSchemes"/>, <see cref="TMHPolicies"/>).
    /// </summary>
    public static class AppAuthenticationExtensions
    {
        /// <summary>
        /// The browser's cookie (signed in through "oidc", which also challenges), user access
        /// tokens ("Bearer"), service tokens ("JWT_S2S") and the tokens that the hub issues itself
        /// to third-party applications ("JWT_OWN", signed with each application's key).
        /// </summary>
        public static IServiceCollection AddAppAuthentication(this IServiceCollection services, IConfiguration configuration, IWebHostEnvironment environment)
        {
            var applicationKeys = (configuration.GetSection("ThirdPartyApplications").Get<List<ThirdPartyApplicationConfiguration>>() ?? new List<ThirdPartyApplicationConfiguration>())
                .Where(application => !string.IsNullOrEmpty(application.Key))
                .Select(application => (SecurityKey)new SymmetricSecurityKey(Encoding.ASCII.GetBytes(application.Key)))
                .ToList();

            services.AddScoped<TMCookieAuthenticationEvents>();
            services.AddAuthentication(options =>
                {
                    options.DefaultScheme = TMHAuthSchemes.Cookie;
                    options.DefaultChallengeScheme = TMHAuthSchemes.DefaultChallengeScheme;
                })
                .AddCookie(TMHAuthSchemes.Cookie, options =>
                {
                    options.Cookie.Name = TMHAuthSchemes.Cookie;
                    options.Cookie.SameSite = SameSiteMode.None;
                    options.Cookie.SecurePolicy = CookieSecurePolicy.Always;
                    options.EventsType = typeof(TMCookieAuthenticationEvents);
                })
                .AddOpenIdConnect(configuration)
                .AddIdentityAccessToken(configuration)
                .AddS2SAccessToken(configuration, environment)
                .AddJwtBearer(TMHAuthSchemes.JwtOwn, options =>
                {
                    options.TokenValidationParameters = new TokenValidationParameters
                    {
                        ValidateIssuer = false,
                        ValidateAudience = false,
                        ValidateIssuerSigningKey = true,
                        IssuerSigningKeys = applicationKeys,
                        AuthenticationType = TMHAuthSchemes.JwtOwn
                    };
                });

            return services;
        }

        /// <summary>
        /// The hub's policies: roles from the user's claims, the route user checks, and the access
        /// token policies of the OAuth attributes.
        /// </summary>
        public static IServiceCollection AddAppAuthorization(this IServiceCollection services, IWebHostEnvironment environment)
        {
            services.AddAuthorization(options =>
            {
                options.AddPolicy(TMHPolicies.TmhPolicyIsAuthenticated, policy => policy.RequireAuthenticatedUser());
                options.AddPolicy(TMHPolicies.TmhPolicyIsUser, policy => policy.RequireRole(TMHRoles.RoleUser));
                options.AddPolicy(TMHPolicies.TmhPolicyIsAdmin, policy => policy.RequireRole(TMHRoles.RoleAdmin));
                options.AddPolicy(TMHPolicies.TmhPolicyIsLicensedUser, policy => policy.RequireRole(TMHRoles.RoleLicensedUser));
                options.AddPolicy(TMHPolicies.TmhPolicyIsTaskCapture, policy => policy
                    .AddAuthenticationSchemes(TMHAuthSchemes.JwtOwn)
                    .RequireRole(TMHRoles.ThirdPartyRoleTaskCapture));
                options.AddPolicy(TMHPolicies.TmhPolicyIsOwnUser, policy => policy.AddRequirements(new OwnUserRequirement()));
                options.AddPolicy(TMHPolicies.TmhPolicyIsOtherUser, policy => policy.AddRequirements(new OtherUserRequirement()));
                options.AddPolicy(TMHPolicies.TmhPolicyAccessToken, policy => policy
                    .RequireAuthenticatedUser()
                    .RequireClaim(TMHClaims.ClaimTmhTenant));
                options.AddPolicy(TMHPolicies.TmhPolicyHostAccessToken, policy => policy
                    .AddAuthenticationSchemes(TMHAuthSchemes.JwtS2S)
                    .RequireAuthenticatedUser());
            });

            return services;
        }
    }
}
