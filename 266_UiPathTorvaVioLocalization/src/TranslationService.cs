/*
 * Reads localized strings from a ResourceManager and wraps each entry as a TranslatedString.
 * GetAllTranslations is an iterator, so the resource set is loaded only once enumeration starts.
 * GetTranslation runs it for the current thread's UI culture and keeps the first entry whose key
 * matches.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Resources;
using System.Threading;

namespace UiPath.TorvaVio.Localization
{
    internal interface ITranslationService
    {
        IEnumerable<TranslatedString> GetAllTranslations(ResourceManager resourceManager, string language);
        TranslatedString GetTranslation(string resourceKey, ResourceManager resourceManager);
    }

    internal class TranslationService : ITranslationService
    {
        public virtual IEnumerable<TranslatedString> GetAllTranslations(ResourceManager resourceManager, string language)
        {
            // The CultureInfo constructor rejects unknown culture names; tryParents lets a culture
            // without its own resources fall back to its parent cultures.
            var resourceSet = resourceManager.GetResourceSet(new System.Globalization.CultureInfo(language), createIfNotExists: true, tryParents: true);
            var enumerable = resourceSet.OfType<DictionaryEntry>();
            foreach (var entry in enumerable)
            {
                // Non-string resource values are turned into their ToString text.
                yield return new TranslatedString(entry.Key.ToString(), entry.Value.ToString());
            }
        }

        public virtual TranslatedString GetTranslation(string resourceKey, ResourceManager resourceManager)
        {
            // Keys compare ordinally ignoring case, so "title" finds "Title"; when no key matches,
            // the result is null.
            return GetAllTranslations(resourceManager, Thread.CurrentThread.CurrentUICulture.Name)
                .FirstOrDefault(t => string.Equals(t.Key, resourceKey, System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
