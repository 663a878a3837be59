/*
 * Picks the request culture for ASP.NET Core localization. A culture named in the
 * X-UIPATH-Localization header comes first, provided .NET can load it. Otherwise, for a
 * cookie-authenticated user whose id parses as a Guid, the effective "Language" setting from the
 * setting service is used. Whenever neither source gives a loadable culture, the provider returns
 * null, so the localization middleware moves on to its other providers or to the default culture.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using IdentityServer4.Extensions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Localization;
using Microsoft.Extensions.DependencyInjection;
using UiPath.IdentityServer.MultiTenant.Identity;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiPath.IdentityServer.Web.Services.Extensions;

namespace UiPath.IdentityServer.Web.Application
{
    public class UiPathRequestCultureProvider : RequestCultureProvider
    {
        public override async Task<ProviderCultureResult> DetermineProviderCultureResult(HttpContext httpContext)
        {
            // The setting lookup runs only when the header gives no usable culture, so a valid
            // header skips the user and setting services entirely.
            var cultureCode = GetCultureFromHeader(httpContext) ?? await GetUserCultureOrDefaultFromSetting(httpContext);
            if (string.IsNullOrEmpty(cultureCode))
            {
                return null;
            }

            return new ProviderCultureResult(cultureCode);
        }

        private string GetCultureFromHeader(HttpContext httpContext)
        {
            var headerValue = httpContext.Request.Headers["X-UIPATH-Localization"];
            // A header such as "fr-FR" is kept, while one that GetCultureInfo rejects is ignored
            // instead of failing the request.
            if (headerValue.IsNullOrEmpty() || !TryParseCultureCode(headerValue, out _))
            {
                return null;
            }

            return headerValue;
        }

        private async Task<string> GetUserCultureOrDefaultFromSetting(HttpContext httpContext)
        {
            var userManager = httpContext.RequestServices.GetService<MultiTenantUserManager>();
            var settingService = httpContext.RequestServices.GetService<ISettingService>();

            // Only cookie-authenticated users get a stored preference; every other request gets
            // null at this point.
            if (!httpContext.User.IsCookieAuthenticated())
            {
                return null;
            }

            var userId = userManager.GetUserId(httpContext.User);
            // The id must parse as a Guid because the setting lookup is keyed by Guid; a missing
            // or malformed id yields null.
            if (userId is null || !Guid.TryParse(userId, out var id))
            {
                return null;
            }

            var preferredLanguage = await settingService.GetEffectiveUserSettingAsync(
                "Language",
                id);

            // A missing setting and a stored value that is empty or not a loadable culture both
            // end as null.
            if (preferredLanguage != null)
            {
                if (preferredLanguage.Value.IsNullOrEmpty() || !TryParseCultureCode(preferredLanguage.Value, out _))
                {
                    return null;
                }

                return preferredLanguage.Value;
            }

            return null;
        }

        /// <summary>
        /// Reports whether GetCultureInfo accepts the code; any exception it throws, such as
        /// CultureNotFoundException, turns into false.
        /// </summary>
        private static bool TryParseCultureCode(string cultureCode, out CultureInfo cultureInfo)
        {
            cultureInfo = null;

            try
            {
                cultureInfo = CultureInfo.GetCultureInfo(cultureCode);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
