/*
 * Builds a fresh taxonomy with no document types and no groups but a fixed set of supported
 * languages, each pairing a display name with a three-letter code.
 */
using System.Collections.Immutable;
using UiPath.TorvaVio.Data.Taxonomy;

namespace UiPath.TorvaVio.TaxonomyManager.Storage.Local
{
    /// <summary>
    /// Holds no state; both members are static, so callers use CreateEmptyTaxonomy without creating
    /// an instance.
    /// </summary>
    internal class DocumentTaxonomyFactory
    {
        // LID codes taken from Omnipage lid.lds file.
        // Warning! A list of LID codes can be found here:
        // https://www.loc.gov/standards/iso639-2/php/code_list.php and should be used just for reference as language names and codes differ from Omnipage.
        internal static DocumentTaxonomy CreateEmptyTaxonomy()
        {
            // Only the languages are populated; document types and groups start as empty arrays,
            // and a new language array is built on every call.
            return new DocumentTaxonomy(documentTypes: ImmutableArray<DocumentType>.Empty,
                                        groups: ImmutableArray<DocumentGroup>.Empty,
                                        supportedLanguages: GetAllSupportedLanguages());
        }

        /// <summary>
        /// Returns the languages in a fixed order: the undetermined entry first, then the named
        /// languages alphabetically by display name.
        /// </summary>
        private static ImmutableArray<LanguageInfo> GetAllSupportedLanguages()
        {
            // Holds 27 entries; adding a language means adding a LanguageInfo here with its name
            // and three-letter code while keeping that order.
            return ImmutableArray.Create(
                new LanguageInfo("Undetermined Language", "und"),
                new LanguageInfo("Bulgarian", "bul"),
                new LanguageInfo("Cantonese", "yue"),
                new LanguageInfo("Danish", "dan"),
                new LanguageInfo("Dutch", "nld"),
                new LanguageInfo("English", "eng"),
                new LanguageInfo("French", "fra"),
                new LanguageInfo("Georgian", "kat"),
                new LanguageInfo("German", "deu"),
                new LanguageInfo("Greek", "ell"),
                new LanguageInfo("Hebrew", "heb"),
                new LanguageInfo("Hindi", "hin"),
                new LanguageInfo("Italian", "ita"),
                new LanguageInfo("Japanese", "jpn"),
                new LanguageInfo("Korean", "kor"),
                new LanguageInfo("Macedonian", "mkd"),
                new LanguageInfo("Mandarin", "zho"),
                new LanguageInfo("Marathi", "mar"),
                new LanguageInfo("Norwegian", "nor"),
                new LanguageInfo("Polish", "pol"),
                new LanguageInfo("Portuguese", "por"),
                new LanguageInfo("Romanian", "ron"),
                new LanguageInfo("Russian", "rus"),
                new LanguageInfo("Serbian", "srp"),
                new LanguageInfo("Spanish", "spa"),
                new LanguageInfo("Swedish", "swe"),
                new LanguageInfo("Telugu", "tel"));
        }
    }
}
