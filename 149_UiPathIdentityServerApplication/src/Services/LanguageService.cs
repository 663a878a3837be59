/*
 * Builds the list of UI languages from a comma-separated setting. Only entries that name a known
 * culture, and for which the client resource manager returns a resource set, are kept. The result
 * is cached in a static property shared by every instance. GetAll fills it on first use, and
 * ResetLanguageCache clears it so the next call rebuilds it from the settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using UiResource = UiPath.IdentityServer.Resources.Client.Resource_Client;

namespace UiPath.IdentityServer.Application.Services
{
    public class LanguageService : ILanguageService
    {
        private readonly AppSettings _appSettings;
        private static IEnumerable<Language> Languages { get; set; } = null;
        /// <summary>
        /// All cultures are fetched once per process and searched on each parse.
        /// </summary>
        private static CultureInfo[] _allCultures = CultureInfo.GetCultures(CultureTypes.AllCultures);

        public LanguageService(IOptions<AppSettings> appSettings)
        {
            _appSettings = appSettings.Value;
        }

        public IEnumerable<Language> GetAll()
        {
            if (Languages == null)
            {
                Languages = GetLanguages(_appSettings.LocalizationSettings.EnabledLanguages);
            }

            return Languages;
        }

        public void ResetLanguageCache()
        {
            Languages = null;
        }

        private static HashSet<Language> GetLanguages(string languages)
        {
            var resultLanguages = new HashSet<Language>();

            // Entries are trimmed and exact duplicates dropped before parsing: "en, fr ,en" yields
            // "en" and "fr". Unknown entries are then skipped without error.
            foreach (var parsedLanguage in new HashSet<string>(languages.Split(',').Select(lang => lang.Trim())))
            {
                var hasResource = TryParseLanguage(parsedLanguage, out var language);

                if (hasResource)
                {
                    resultLanguages.Add(language);
                }
            }

            return resultLanguages;
        }

        private static bool TryParseLanguage(string languageName, out Language language)
        {
            language = null;

            if (languageName == null || !TryParseCultureCode(languageName, out var cultureInfo))
            {
                return false;
            }

            try
            {
                var manager = new ResourceManager("UiPath.IdentityServer.Resources.Client.Resource.Client", typeof(UiResource).Assembly);
                // With tryParents set, a culture without its own resources may still get a set
                // through its parent cultures.
                if (manager.GetResourceSet(cultureInfo, createIfNotExists: true, tryParents: true) != null)
                {
                    // Uses the culture's canonical name, so an input of "EN-us" is stored as
                    // "en-US".
                    language = new Language
                    {
                        Code = cultureInfo.Name,
                        Name = cultureInfo.NativeName
                    };

                    return true;
                }
            }
            catch (MissingManifestResourceException)
            {
                return false;
            }

            return false;
        }

        private static bool TryParseCultureCode(string cultureCode, out CultureInfo cultureInfo)
        {
            // Case-insensitive match on the whole culture name, with no partial matching.
            cultureInfo = _allCultures.FirstOrDefault(c => c.Name.Equals(cultureCode, StringComparison.OrdinalIgnoreCase));

            return cultureInfo != null;
        }
    }
}
