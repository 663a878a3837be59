using System.Globalization;
using UiPath.Vision.OCR.Engine;

namespace UiPath.OCR.Core
{
    /// <summary>
    /// The service detects the language itself; a language given is sent as a two-letter hint.
    /// </summary>
    internal class ScreenOCREngineLanguageProvider : BaseEngineLanguageProvider
    {
        public override string[] GetLanguages()
        {
            return new string[0];
        }

        public override string TranslateLanguage(CultureInfo cultureInfo)
        {
            return cultureInfo?.TwoLetterISOLanguageName;
        }

        /// <summary>The hint for the request; blank means none.</summary>
        public string GetLanguageId(string language)
        {
            return string.IsNullOrWhiteSpace(language) ? null : language;
        }
    }
}
