/*
 * Runs per-request authorization for controller endpoints. It first rejects unauthenticated
 * callers with 401, then checks the named authorization policies through IAuthorizationService,
 * then the OAuth scopes the subclass requires. Subclasses supply whether they are the OAuth
 * variant, the comma-separated schemes used in ForbidResult, the policy names and the scopes. The
 * variant and the caller's identity types decide whether any checks run at all. A failed check
 * leaves a ForbidResult on the context, which stops the request.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Security;

namespace UiPath.TestManagementHub.WebApiCommon.Authorization;

/// <summary>
/// The Authorization filter that allows us to run custom authorization by applying all set policies
/// </summary>
public abstract class AuthorizationFilterBase : IAsyncAuthorizationFilter
{
    /// <summary>
    /// Compared, ignoring case, with the caller's client_id claim when a scope marked Forbidden is
    /// required.
    /// </summary>
    private const string ProjectsServiceClientId = "PROJECTS_SERVICE_CLIENT_ID";

    public abstract bool IsOAuthFilter { get; }
    public abstract string AuthenticationSchemes { get; }
    public abstract IReadOnlyList<string> Policies { get; }
    public abstract IReadOnlyList<string> Scopes { get; }

    private readonly IAuthorizationService _authorization;

    protected AuthorizationFilterBase(IAuthorizationService authorization)
    {
        _authorization = authorization;
    }

    /// <summary>
    /// Null when AuthenticationSchemes is null. 'Bearer,JWT_S2S' gives ['Bearer', 'JWT_S2S'], and
    /// empty pieces from doubled commas are dropped.
    /// </summary>
    public List<string> AuthenticationSchemesList => AuthenticationSchemes?.Split(",", System.StringSplitOptions.RemoveEmptyEntries).ToList();

    public virtual async Task OnAuthorizationAsync(AuthorizationFilterContext context)
    {
        if (context.HttpContext.User?.Identity?.IsAuthenticated != true)
        {
            context.Result = new UnauthorizedResult();
            return;
        }

        bool isS2S = context.HttpContext.User.Identities.Any(i => i.AuthenticationType == "JWT_S2S");
        bool isUserAccessToken = context.HttpContext.User.Identities.Any(i => i.AuthenticationType == "Bearer");
        if (isS2S)
        {
            // Every link in this chain is null-checked, so a missing accessor or operation context
            // silently skips the S2S mark.
            context.HttpContext.RequestServices?.GetService<IOperationContextAccessor>()?.OperationContext?.WithS2sFlow();
        }

        // The OAuth variant checks callers with a JWT_S2S or Bearer identity, and the other
        // variant checks every caller without a JWT_S2S identity. Any other combination, such as
        // the OAuth variant with neither identity type, runs no checks and leaves Result unset.
        if (isS2S && IsOAuthFilter || isUserAccessToken && IsOAuthFilter || (!isS2S && !IsOAuthFilter))
        {
            await ApplyPolicies(context);
            // Runs even after a policy has failed. It can only set another ForbidResult, so the
            // outcome is still forbidden.
            ApplyScopes(context);
        }
    }

    private async Task ApplyPolicies(AuthorizationFilterContext context)
    {
        // Policies are evaluated in list order and evaluation stops at the first failure. A null
        // or empty list checks nothing.
        if (Policies != null)
        {
            foreach (var policy in Policies)
            {
                var authorized = await _authorization.AuthorizeAsync(context.HttpContext.User, policy);
                if (!authorized.Succeeded)
                {
                    context.Result = new ForbidResult(AuthenticationSchemesList);
                    break;
                }
            }
        }
    }

    private void ApplyScopes(AuthorizationFilterContext context)
    {
        if (Scopes != null)
        {
            // Any required scope containing 'Forbidden' refuses callers whose client_id claim
            // differs from ProjectsServiceClientId. With no client_id claim the lookup yields
            // null, which is not == false, so such a caller is not refused at this step.
            if (Scopes.Any(scopeName => scopeName.Contains("Forbidden") && context.HttpContext.User?.Claims?.FirstOrDefault(c => c.Type == "client_id")?.Value.Equals(ProjectsServiceClientId, System.StringComparison.InvariantCultureIgnoreCase) == false))
            {
                context.Result = new ForbidResult(AuthenticationSchemesList);
                return;
            }

            var ignoreOAuthScopes = context.HttpContext.User?.Claims?.FirstOrDefault(c => c.Type == "tm.bypscpval");
            // A tm.bypscpval claim equal to the string 'true' skips every remaining scope check.
            if (ignoreOAuthScopes?.Value == "true")
            {
                return;
            }

            var scopeClaims = context.HttpContext.User?.Claims.Where(c => c.Type == "scope").ToList();
            foreach (var scope in Scopes)
            {
                // An exact match lets the scope pass without needing the Read or Write suffix.
                if (scopeClaims.Any(scopeClaim => scopeClaim.Value == scope)) // Our handler already handles this case, however, this is implemented in case the Authentication layer changes
                {
                    continue;
                }
                else
                {
                    string expectedScope = GetReadOrWritePermission(scope, context.HttpContext.Request.Method);
                    if (!scopeClaims.Any(claim => claim.Value == expectedScope))
                    {
                        context.Result = new ForbidResult(AuthenticationSchemesList);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Example: scope 'Tests' on a GET request needs the claim 'Tests.Read', while on POST, PUT,
    /// DELETE or any other method it needs 'Tests.Write'. The method comparison is case-sensitive.
    /// </summary>
    private static string GetReadOrWritePermission(string scope, string method)
    {
        return method == "GET" ? $"{scope}.{nameof(OAuthScopeModifiers.Read)}" : $"{scope}.{nameof(OAuthScopeModifiers.Write)}";
    }
}
