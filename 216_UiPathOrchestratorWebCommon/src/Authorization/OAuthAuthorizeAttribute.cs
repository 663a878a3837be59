using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace UiPath.Orchestrator.Web.Common.Authorization;

/// <summary>
/// The scopes of which an OAuth access token must carry at least one to reach the controller or
/// action; a caller signed in without a token (no scope claims) is not held back here.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
public class OAuthAuthorizeAttribute : Attribute, IAuthorizationFilter
{
    public OAuthAuthorizeAttribute(params string[] scopes)
    {
        Scopes = scopes;
    }

    public string[] Scopes { get; }

    public void OnAuthorization(AuthorizationFilterContext context)
    {
        var tokenScopes = context.HttpContext.User.FindAll("scope")
            .SelectMany(claim => claim.Value.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            .ToList();

        if (tokenScopes.Count > 0 && !Scopes.Intersect(tokenScopes, StringComparer.Ordinal).Any())
        {
            context.Result = new ForbidResult();
        }
    }
}
