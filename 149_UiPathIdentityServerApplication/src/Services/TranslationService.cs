/*
 * Serves the client-side string resources of one culture as a key-to-text dictionary, built once
 * per language string and kept in a static cache shared by all instances for the life of the
 * process.
 */
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Resources;
using UiPath.IdentityServer.Resources.Client;

namespace UiPath.IdentityServer.Application.Services
{
    public class TranslationService : ITranslationService
    {
        private static ConcurrentDictionary<string, IDictionary<string, string>> _translations =
            new ConcurrentDictionary<string, IDictionary<string, string>>();

        public IDictionary<string, string> GetClientTranslations(string language)
        {
            // GetOrAdd may run the factory more than once for one language under concurrency, but
            // only one result is kept; a null language throws because dictionary keys cannot be
            // null.
            return _translations.GetOrAdd(language, GetTranslations);
        }

        private static IDictionary<string, string> GetTranslations(string language)
        {
            var resourceManager = new ResourceManager(
                "UiPath.IdentityServer.Resources.Client.Resource.Client",
                typeof(Resource_Client).Assembly);

            // An empty language uses the UI culture of the first caller, and that result is then
            // cached under the empty key for all later callers; an unknown culture name throws
            // CultureNotFoundException.
            var cultureInfo = string.IsNullOrEmpty(language) ?
                CultureInfo.CurrentUICulture :
                CultureInfo.GetCultureInfo(language);

            // createIfNotExists loads the set from the assembly, and tryParents falls back to
            // parent cultures up to the neutral resources when the culture has no set of its own.
            using var resourceSet = resourceManager
                .GetResourceSet(cultureInfo, true, true);

            var results = new Dictionary<string, string>();

            foreach (DictionaryEntry entry in resourceSet)
            {
                results.Add(entry.Key.ToString(), entry.Value.ToString());
            }

            return results;
        }
    }
}
