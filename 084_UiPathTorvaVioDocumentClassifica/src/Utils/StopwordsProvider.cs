/*
 * Loads the stopword list for a language code from a JSON resource embedded in this assembly. The
 * resource maps codes to word lists. It is located and parsed again on every call, with no
 * caching. Words are lowercased so they can be matched against lowercased text.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UiPath.TorvaVio.DocumentClassification.Utils
{
    internal static class StopwordsProvider
    {
        public static async Task<ImmutableArray<string>> GetStopwordForLanguage(string language)
        {
            var executingAssembly = Assembly.GetExecutingAssembly();
            var folderName = $"{executingAssembly.GetName().Name}.Utils.Stopwords";
            // The undetermined code "und" falls back to the English list. Lookups are otherwise
            // exact and case-sensitive.
            if (language == "und")
            {
                language = "eng";
            }
            // The resource is matched by its name prefix and suffix. SingleOrDefault throws if
            // more than one resource matches, and gives null if none does.
            var resourceName = executingAssembly.GetManifestResourceNames()
                .SingleOrDefault(r => r.StartsWith(folderName) && r.EndsWith("stopwords.json"));
            if (resourceName is null)
            {
                return ImmutableArray<string>.Empty;
            }
            using (var reader = new StreamReader(executingAssembly.GetManifestResourceStream(resourceName)))
            {
                var s = await reader.ReadToEndAsync().ConfigureAwait(false);
                var json = JsonConvert.DeserializeObject<Dictionary<string, ImmutableArray<string>>>(s);
                // A language missing from the file gives an empty list. A null language makes
                // ContainsKey throw.
                return json.ContainsKey(language) ? json[language].Select(w => w.ToLowerInvariant()).ToImmutableArray() : ImmutableArray<string>.Empty;
            }
        }
    }
}
