/*
 * Defines the named authorization policies used by the web API. Two policies pass a scope set to
 * ScopeRequirement, which a registered handler evaluates. Two require a matching "scope" claim
 * value directly, and one requires membership in a well-known group. The host-admin policies
 * authenticate with both the Identity cookie and the JWT bearer scheme and decide with an
 * assertion.
 */
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Web.Application.Authorization;
using UiPath.IdentityServer.Web.Services.Extensions;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

namespace UiPath.IdentityServer.Web.Extensions.Configuration
{
    internal static class PoliciesExtensions
    {
        internal static IServiceCollection AddAuthorizationAndPolicies(this IServiceCollection services)
        {
            services.AddAuthorization(options =>
            {
                options.AddPolicy("PartitionValidation", policy =>
                {
                    policy.Requirements.Add(new ScopeRequirement(new HashSet<string>() { "TenantAuthorizationFullAccess" }));
                });

                options.AddPolicy("DirectoryAccess", policy =>
                {
                    policy.Requirements.Add(new ScopeRequirement(new HashSet<string>() { "Directory", "TenantAuthorizationFullAccess" }));
                });

                options.AddPolicy("TenantAuthorizationFullAccess", policy =>
                {
                    // RequireClaim compares claim values with case-sensitive ordinal matching, so
                    // the scope must match "TenantAuthorizationFullAccess" exactly.
                    policy.RequireClaim("scope", new string[] { "TenantAuthorizationFullAccess" });
                });

                options.AddPolicy("PartitionManagement", policy =>
                {
                    policy.RequireClaim("scope", new string[] { "PartitionManagement" });
                });

                options.AddPolicy("IsHostAdminAuthenticated", policy =>
                {
                    // Listing both schemes lets either a cookie sign-in or a bearer token satisfy
                    // the policy.
                    policy.AddAuthenticationSchemes(IdentityConstants.ApplicationScheme, JwtBearerDefaults.AuthenticationScheme);
                    policy.RequireAssertion(context => context.User.IsHostAdminAuthenticated());
                });

                options.AddPolicy("HostAdminOrClientManagement", policy =>
                {
                    policy.AddAuthenticationSchemes(IdentityConstants.ApplicationScheme, JwtBearerDefaults.AuthenticationScheme);
                    // Unlike the RequireClaim policies, the client management scope here is
                    // matched ignoring case, through HasClientManagementClaim.
                    policy.RequireAssertion(context => context.User.IsHostAdminAuthenticated() || HasClientManagementClaim(context.User));
                });

                options.AddPolicy("PartitionAdministrator", policy =>
                {
                    // The required group id is looked up in the WellKnownGroupIds table, so a
                    // missing entry would throw while the policy is being built.
                    var requirement = new GroupMembershipRequirement
                    {
                        RequiredGroups = new [] {Constants.WellKnownGroupIds[Constants.WellKnownGroups.PartitionAdministrator]}
                    };

                    policy.Requirements.Add(requirement);
                });
            });

            return services;
        }

        /// <summary>
        /// Returns false for a null user; otherwise true when any claim has type "scope" and value
        /// "IdentityServerClientManagement", both compared ignoring case.
        /// </summary>
        private static bool HasClientManagementClaim(ClaimsPrincipal user)
        {
            if (user == null)
            {
                return false;
            }

            return user.Claims.Any(c =>
                string.Equals(c.Type, "scope", StringComparison.OrdinalIgnoreCase)
                && string.Equals(c.Value, "IdentityServerClientManagement", StringComparison.OrdinalIgnoreCase));
        }
    }
}
