/*
 * Static helpers for authentication responses. They build a bearer challenge header value and the
 * internal Azure AD authority, and they append or delete the account-id and scale-unit cookies.
 * Cookie operations take effect only in cloud environments, and every cookie uses the same options
 * built from the path base.
 */
using System;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using UiPath.IdentityServer.Application.ExtensionMethods;

namespace UiPath.IdentityServer.Web.Utils;

public static class AuthenticationUtils
{
    public static string BuildJwtBearerChallenge(string authority) => $@"Bearer realm=""{authority}""";

    public static void AppendAccountIdCookie(IHostEnvironment env, HttpContext httpContext, string pathBase, Guid? globalId)
    {
        if (env.IsCloud() && globalId != null)
        {
            // Nothing is written when globalId is null, so an existing cookie keeps its earlier
            // value.
            httpContext.Response.Cookies.Append("X-UiPath-Internal-AccountId", globalId.ToString()!, BuildAuthCookieOptions(pathBase));
        }
    }

    public static void AppendScaleUnitCookie(IHostEnvironment env, HttpContext httpContext, string pathBase, Guid scaleUnitId)
    {
        if (env.IsCloud())
        {
            httpContext.Response.Cookies.Append("scaleUnitId", scaleUnitId.ToString(), BuildAuthCookieOptions(pathBase));
        }
    }

    public static void DeleteAuthCookies(IHostEnvironment env, HttpContext httpContext, string pathBase)
    {
        if (env.IsCloud())
        {
            // Deleting with the same path as when appending lets the browser match and remove the
            // original cookies.
            httpContext.Response.Cookies.Delete("X-UiPath-Internal-AccountId", BuildAuthCookieOptions(pathBase));
            httpContext.Response.Cookies.Delete("scaleUnitId", BuildAuthCookieOptions(pathBase));
        }
    }

    public static void DeleteScaleUnitCookie(IHostEnvironment env, HttpContext httpContext, string pathBase)
    {
        if (env.IsCloud())
        {
            httpContext.Response.Cookies.Delete("scaleUnitId", BuildAuthCookieOptions(pathBase));
        }
    }

    public static void DeleteAccountIdCookie(IHostEnvironment env, HttpContext httpContext, string pathBase)
    {
        if (env.IsCloud())
        {
            httpContext.Response.Cookies.Delete("X-UiPath-Internal-AccountId", BuildAuthCookieOptions(pathBase));
        }
    }

    public static string GetInternalAADAuthority()
    {
        var tenantId = Environment.GetEnvironmentVariable("AZURE_TENANT_ID");
        tenantId = string.IsNullOrWhiteSpace(tenantId) ? "invalid" : tenantId;
        return $"https://sts.windows.net/{tenantId}";
    }

    /// <summary>
    /// A null pathBase scopes cookies to "/identity". Browsers accept SameSite=None only with
    /// Secure set, and HttpOnly false leaves the cookies readable by page scripts.
    /// </summary>
    private static CookieOptions BuildAuthCookieOptions(string pathBase)
        => new CookieOptions
        {
            Path = pathBase ?? "/identity",
            Secure = true,
            SameSite = SameSiteMode.None,
            HttpOnly = false,
        };
}
