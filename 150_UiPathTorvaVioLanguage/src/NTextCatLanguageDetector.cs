/*
 * Identifies the language of a text with an NTextCat ranked identifier loaded from a language
 * profile file. It returns the ISO 639-3 code of the best-ranked candidate, or the
 * unknown-language code when no candidate is produced.
 */
using System.Linq;
using IvanAkcheurov.NTextCat.Lib;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Language
{
    internal sealed class NTextCatLanguageDetector : ILanguageDetector
    {
        public const string DefaultLanguageProfilePath = @"Dependencies\NTextCat\languages.profile.xml";

        private readonly RankedLanguageIdentifier _identifier;

        public NTextCatLanguageDetector(string languageProfilePath)
        {
            _identifier = new RankedLanguageIdentifierFactory().Load(languageProfilePath);
        }

        /// <summary>
        /// Passes the default relative profile path through AssemblyFolderFinder.BuildPath before
        /// loading.
        /// </summary>
        public NTextCatLanguageDetector() : this(AssemblyFolderFinder.BuildPath(DefaultLanguageProfilePath)) { }

        public string Detect(string text)
        {
            // Identify yields candidates in ranked order, so the first one is the best match.
            var first = _identifier.Identify(text).FirstOrDefault();
            return first?.Item1.Iso639_3 ?? SpellCheck.UnknownLanguage;
        }
    }
}
