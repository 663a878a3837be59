/*
 * Handles authorization code exchanges whose code asked for exactly openid and profile, optionally
 * plus offline_access. For those, the code's requested scopes are widened to every scope the
 * client is allowed. ShouldIntercept checks that exact set, and InterceptAsync then overwrites
 * RequestedScopes on the code.
 */
using IdentityServer4.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.IdentityServer.Application.Services;

namespace UiPath.IdentityServer.Web.Services.IdentityServer
{
    public class ImplicitFlowAddAllScopesTokenRequestInterceptor : ITokenRequestInterceptor
    {
        private static HashSet<string> _requiredScopes = new HashSet<string> { "openid", "profile" };
        private static HashSet<string> _requiredScopesOffline = new HashSet<string> { "openid", "profile", "offline_access" };
        public bool ShouldIntercept(IdentityServer4.Validation.CustomTokenRequestValidationContext context)
        {
            // Returns false for other grant types or a missing code, which also keeps
            // InterceptAsync from meeting a null AuthorizationCode.
            if (context.Result.ValidatedRequest.GrantType != GrantType.AuthorizationCode || context.Result.ValidatedRequest.AuthorizationCode == null)
                return false;

            var requestedScopes = context.Result.ValidatedRequest.AuthorizationCode.RequestedScopes.ToHashSet();

            // Example: {"openid","profile"} or {"profile","openid","offline_access"} match.
            // {"openid","profile","email"} does not; repeated entries collapse in the hash set.
            return requestedScopes.SetEquals(_requiredScopes) || requestedScopes.SetEquals(_requiredScopesOffline);
        }

        public Task InterceptAsync(IdentityServer4.Validation.CustomTokenRequestValidationContext context)
        {
            var request = context.Result.ValidatedRequest;

            // A new list copies AllowedScopes, so adding offline_access below leaves the client's
            // own scope collection unchanged.
            var allowedClientScopes = new List<string>(request.Client.AllowedScopes);

            // offline_access is carried over only when the code asked for it and the client allows
            // offline access; otherwise the widened set omits it.
            if (request.AuthorizationCode.RequestedScopes.Contains(IdentityServer4.IdentityServerConstants.StandardScopes.OfflineAccess)
                && request.Client.AllowOfflineAccess)
            {
                allowedClientScopes.Add(IdentityServer4.IdentityServerConstants.StandardScopes.OfflineAccess);
            }

            request.AuthorizationCode.RequestedScopes = allowedClientScopes;
            return Task.CompletedTask;
        }
    }
}
