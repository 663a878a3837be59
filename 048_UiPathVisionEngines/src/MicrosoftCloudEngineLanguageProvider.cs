using System.Globalization;
using UiPath.Vision.OCR.Engine;

namespace UiPath.Vision.Engines
{
    /// <summary>
    /// The languages the hosted OCR service reads; no language lets the service detect it.
    /// </summary>
    internal class MicrosoftCloudEngineLanguageProvider : BaseEngineLanguageProvider
    {
        internal const string AutoDetect = "unk";

        private static readonly string[] s_languages =
        {
            "unk", "ar", "cs", "da", "de", "el", "en", "es", "fi", "fr", "hu", "it", "ja", "ko", "nb", "nl",
            "pl", "pt", "ro", "ru", "sk", "sr-Cyrl", "sr-Latn", "sv", "tr", "zh-Hans", "zh-Hant",
        };

        public override string[] GetLanguages()
        {
            return s_languages;
        }

        public override string TranslateLanguage(CultureInfo cultureInfo)
        {
            return cultureInfo?.TwoLetterISOLanguageName;
        }

        public string GetLanguageId(string language)
        {
            return string.IsNullOrWhiteSpace(language) ? AutoDetect : language;
        }
    }
}
