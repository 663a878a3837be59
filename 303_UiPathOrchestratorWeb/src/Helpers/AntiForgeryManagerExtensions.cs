using Abp.Web.Security.AntiForgery;
using Microsoft.AspNetCore.Http;
using UiPath.Orchestrator.Core.Authorization;
using UiPath.Orchestrator.Core.Helpers;

namespace UiPath.Orchestrator.Web.Helpers
{
    public static class AntiForgeryManagerExtensions
    {
        /// <summary>
        /// Writes a new anti-forgery token into the configured token cookie. Scripts read it, so it
        /// is not HttpOnly; like the other sign-in cookies it is scoped to the path base when the
        /// settings say so.
        /// </summary>
        public static void UiPathSetCookie(this IAbpAntiForgeryManager manager, HttpContext context, GlobalAuthenticationSettings authSettings)
        {
            var cookieOptions = new CookieOptions { HttpOnly = false, Secure = context.Request.IsHttps };
            if (authSettings.AuthCookieUsePathBase)
            {
                cookieOptions.Path = BasePathHelper.GetBasePath(context.Request);
            }

            context.Response.Cookies.Append(manager.Configuration.TokenCookieName, manager.GenerateToken(), cookieOptions);
        }
    }
}
