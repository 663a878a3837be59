using System;
using System.Linq;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace UiPath.Orchestrator.Web.Common.Authorization;

/// <summary>
/// The OAuth scopes of which a caller's access token must hold one. A caller that signed in
/// without a token (no scope claims) is left to the other authorization attributes.
/// </summary>
[AttributeUsage(AttributeTargets.Method | AttributeTargets.Class, AllowMultiple = true)]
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
            .SelectMany(c => c.Value.Split(' ', StringSplitOptions.RemoveEmptyEntries))
            .ToList();

        if (tokenScopes.Count > 0 && !tokenScopes.Intersect(Scopes, StringComparer.Ordinal).Any())
        {
            context.Result = new ForbidResult();
        }
    }
}
