using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UiPath.Shared.Configuration;

namespace UiPath.Shared
{
    /// <summary>
    /// A language the program's texts are offered in; two entries of the same culture are equal.
    /// </summary>
    public class LanguageEntry : IEquatable<LanguageEntry>
    {
        public LanguageEntry(string cultureName)
        {
            CultureName = cultureName;
            DisplayName = CultureInfo.GetCultureInfo(cultureName).NativeName;
        }

        public string CultureName { get; }

        public string DisplayName { get; }

        /// <summary>
        /// The culture's code as the documentation's addresses name it: "en", "ja", "zh-cn".
        /// </summary>
        public string AsDocumentationUrlCode() => CultureName.ToLowerInvariant();

        public bool Equals(LanguageEntry other) => other != null && string.Equals(CultureName, other.CultureName, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => Equals(obj as LanguageEntry);

        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(CultureName);

        public override string ToString() => DisplayName;
    }

    /// <summary>
    /// The user's language of the program: English and the cultures whose translated texts
    /// (satellite folders) stand beside the program; the choice is kept in the user's roaming
    /// product folder and applies from the next start.
    /// </summary>
    public static class UiPathLanguage
    {
        public const string DefaultCultureName = "en";

        private static string PreferredLanguageFile => Path.Combine(UserConfiguration.ProductFolderForRoamingUser, "PreferredLanguage.txt");

        public static IEnumerable<LanguageEntry> GetSupportedLanguages()
        {
            yield return new LanguageEntry(DefaultCultureName);
            var folder = AppDomain.CurrentDomain.BaseDirectory;
            foreach (var directory in Directory.GetDirectories(folder).OrderBy(d => d, StringComparer.OrdinalIgnoreCase))
            {
                var name = Path.GetFileName(directory);
                if (IsCulture(name) && !name.Equals(DefaultCultureName, StringComparison.OrdinalIgnoreCase)
                    && Directory.EnumerateFiles(directory, "*.resources.dll").Any())
                {
                    yield return new LanguageEntry(name);
                }
            }
        }

        /// <summary>
        /// The saved choice while it is still offered; else the user's interface culture (or its
        /// neutral parent) where offered; else English.
        /// </summary>
        public static LanguageEntry GetPreferredLanguage()
        {
            var supported = GetSupportedLanguages().ToList();
            var saved = File.Exists(PreferredLanguageFile) ? File.ReadAllText(PreferredLanguageFile).Trim() : null;
            var culture = CultureInfo.CurrentUICulture;
            return new[] { saved, culture.Name, culture.TwoLetterISOLanguageName }
                       .Where(name => !string.IsNullOrEmpty(name))
                       .Select(name => supported.FirstOrDefault(l => l.CultureName.Equals(name, StringComparison.OrdinalIgnoreCase)))
                       .FirstOrDefault(l => l != null)
                   ?? supported[0];
        }

        public static void SetPreferredLanguage(LanguageEntry language)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(PreferredLanguageFile));
            File.WriteAllText(PreferredLanguageFile, language.CultureName);
        }

        private static bool IsCulture(string name)
        {
            try
            {
                return !string.IsNullOrEmpty(name) && CultureInfo.GetCultureInfo(name).Name.Equals(name, StringComparison.OrdinalIgnoreCase);
            }
            catch (CultureNotFoundException)
            {
                return false;
            }
        }
    }
}
