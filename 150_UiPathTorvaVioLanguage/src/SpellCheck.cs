/*
 * Holds the shared language codes and single lazily built instances of the spell checker and the
 * language detector. Each instance is created on the first read of its property, so the word list
 * or profile file is only loaded then.
 */
using System;

namespace UiPath.TorvaVio.Language
{
    internal interface ISpellChecker
    {
        bool IsSpelledCorrectly(string word, string language);
    }

    internal static class SpellCheck
    {
        public const string DefaultLanguage = "eng";
        public const string UnknownLanguage = "und";
        /// <summary>
        /// A null code is filtered out when relevant languages are chosen.
        /// </summary>
        public const string NoLanguage = null;

        public static ISpellChecker Checker => s_check.Value;
        public static ILanguageDetector Language => s_detector.Value;

        private static readonly Lazy<ISpellChecker> s_check = new Lazy<ISpellChecker>(() => new SpellChecker());

        private static readonly Lazy<ILanguageDetector> s_detector =
            new Lazy<ILanguageDetector>(() => new NTextCatLanguageDetector());
    }
}
