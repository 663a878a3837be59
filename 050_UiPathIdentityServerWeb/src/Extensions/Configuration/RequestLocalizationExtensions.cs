/*
 * Adds request localization middleware with providers checked in this order: the custom provider,
 * then the Accept-Language header, then the culture cookie. The first provider that yields a
 * culture wins. Supported cultures come from the language service's codes, and "en" is the
 * default.
 */
using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Localization;
using Microsoft.Extensions.DependencyInjection;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Web.Application;

namespace UiPath.IdentityServer.Web.Extensions.Configuration
{
    public static class RequestLocalizationExtensions
    {
        public static IApplicationBuilder UseCustomRequestLocalization(this IApplicationBuilder app)
        {
            if (app == null)
            {
                throw new ArgumentNullException(nameof(app));
            }

            var options = new RequestLocalizationOptions();
            // The framework's default providers are cleared so that only this list, in this order,
            // is used.
            options.RequestCultureProviders.Clear();
            options.RequestCultureProviders.Add(new UiPathRequestCultureProvider { Options = options });
            options.RequestCultureProviders.Add(new AcceptLanguageHeaderRequestCultureProvider { Options = options });
            options.RequestCultureProviders.Add(new CookieRequestCultureProvider { Options = options });

            // Languages are read once from the root services while the pipeline is built, so
            // languages added later are not supported until restart.
            var languageService = app.ApplicationServices.GetService<ILanguageService>();
            var allLanguages = languageService.GetAll();
            var languageCodes = allLanguages.Select(language => language.Code).ToArray();
            options.AddSupportedCultures(languageCodes);
            options.AddSupportedUICultures(languageCodes);
            options.SetDefaultCulture("en");
            return app.UseRequestLocalization(options);
        }
    }
}
