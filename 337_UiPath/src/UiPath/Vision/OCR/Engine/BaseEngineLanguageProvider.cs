using System;
using System.Globalization;
using System.Linq;

namespace UiPath.Vision.OCR.Engine
{
    /// <summary>
    /// Turns the language asked for into the engine's own language name.
    /// </summary>
    public abstract class BaseEngineLanguageProvider
    {
        public abstract string[] GetLanguages();

        public abstract string TranslateLanguage(CultureInfo cultureInfo);

        /// <summary>
        /// A language the engine names itself is kept as it is; a culture name (such as "en" or
        /// "de-DE") is translated; anything else is kept, trimmed.
        /// </summary>
        public virtual string PreprocessLanguage(string language)
        {
            language = language?.Trim();
            if (string.IsNullOrEmpty(language) || (GetLanguages()?.Contains(language) ?? false))
                return language;

            try
            {
                var culture = CultureInfo.GetCultureInfo(language);
                if (!string.IsNullOrEmpty(culture.Name) && string.Equals(culture.Name, language, StringComparison.OrdinalIgnoreCase))
                    return TranslateLanguage(culture) ?? language;
            }
            catch (CultureNotFoundException)
            {
            }
            return language;
        }
    }
}
