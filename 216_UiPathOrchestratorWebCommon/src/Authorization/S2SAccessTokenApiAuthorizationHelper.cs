/*
 * Checks permission scopes only for principals whose authentication type is S2SAuthorizationType;
 * any other principal returns without a check. The filter-context overload yields the action
 * method's attributes, then those of its declaring class, and passes them to the main overload.
 * Each permission of each attribute must match a scope claim, either as the bare name or with a
 * Read or Write suffix chosen by the HTTP method. Any miss throws AbpAuthorizationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Claims;
using Abp.AspNetCore.Mvc.Extensions;
using Abp.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Filters;
using UiPath.Orchestrator.Resources.Server;

namespace UiPath.Orchestrator.Web.Common.Authorization;

public class S2SAccessTokenApiAuthorizationHelper : IS2SAccessTokenApiAuthorizationHelper
{
    public void Authorize(AuthorizationFilterContext context)
    {
        Authorize(context.HttpContext.User, context.HttpContext.Request.Method, GetS2SAuthorizeAttributes(context));
    }

    public void Authorize(ClaimsPrincipal user, string httpMethod, IEnumerable<IS2SAuthorizeAttribute> s2sAttributes)
    {
        if (user?.Identity?.AuthenticationType != "S2SAuthorizationType")
        {
            return;
        }

        foreach (IS2SAuthorizeAttribute item in s2sAttributes)
        {
            // A Forbidden permission rejects the request before any scope is checked.
            if (item.Permissions.Contains("Forbidden"))
            {
                throw new AbpAuthorizationException(Resource.Auth_NotAuthorized);
            }

            List<Claim> scopes = user?.Claims.Where(c => c.Type == "scope")?.ToList();
            // Missing scope claims only fail the request when there is at least one attribute.
            // With no attributes the loop body never runs, and the call succeeds.
            if (scopes == null || !scopes.Any())
            {
                throw new AbpAuthorizationException(Resource.Auth_NotAuthorized);
            }

            foreach (string permission in item.Permissions)
            {
                // Example: for permission Jobs on a POST, a scope Jobs or Jobs.Write passes, but
                // Jobs.Read alone throws.
                if (!scopes.Any(scope => scope.Value == permission))
                {
                    var expectedScope = GetReadOrWritePermission(permission, httpMethod);
                    if (!scopes.Any(scope => scope.Value == expectedScope))
                    {
                        throw new AbpAuthorizationException(Resource.Auth_NotAuthorized);
                    }
                }
            }
        }
    }

    private static string GetReadOrWritePermission(string permission, string method)
    {
        // The match is exact and case-sensitive, so only "GET" maps to Read. HEAD or a lowercase
        // "get" gets Write.
        switch (method)
        {
            case "GET":
                return $"{permission}.Read";
            default:
                return $"{permission}.Write";
        }
    }

    private static IEnumerable<S2SAccessTokenApiAuthorizeAttribute> GetS2SAuthorizeAttributes(AuthorizationFilterContext context)
    {
        var actionMethodInfo = context.ActionDescriptor.GetMethodInfo();

        foreach (S2SAccessTokenApiAuthorizeAttribute methodAttribute in actionMethodInfo.GetCustomAttributes<S2SAccessTokenApiAuthorizeAttribute>(inherit: true))
        {
            yield return methodAttribute;
        }

        foreach (S2SAccessTokenApiAuthorizeAttribute typeAttribute in actionMethodInfo.DeclaringType.GetCustomAttributes<S2SAccessTokenApiAuthorizeAttribute>(inherit: true))
        {
            yield return typeAttribute;
        }
    }
}
