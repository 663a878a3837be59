/*
 * Guesses the language of a page by joining the text of its word groups, up to a length cap, and
 * passing it lowercased to the spell-check language detector. Text of five characters or fewer
 * yields "eng".
 */
using System.Collections.Immutable;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Digitization.Tokenization.Data;
using static UiPath.TorvaVio.Language.SpellCheck;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Utils
{
    internal class LanguageHelper
    {
        private const int MinimumSectionLength = 5;
        /// <summary>
        /// Checked before each group, so the sample can exceed it by up to one whole group; for
        /// example, groups of 100 and 60 characters give 160.
        /// </summary>
        private const int LengthThreshold = 128;

        public static string Detect(ImmutableArray<TokenWordGroup> groups)
        {
            var str = StringBuilderCache.Acquire(16);
            foreach (var wordGroup in groups)
            {
                if (str.Length >= LengthThreshold)
                {
                    break;
                }

                foreach (var word in wordGroup.Words)
                {
                    foreach (var token in word.Tokens)
                    {
                        // Words here are rebuilt from the characters of their individual tokens.
                        str.Append(token.Char);
                    }

                    // Each word is followed by a space, trailing one included, and that counts
                    // toward both limits.
                    str.Append(' ');
                }
            }

            // "ab cd " has length 6 and goes to the detector; "abcd " has length 5 and returns
            // "eng".
            return str.Length > MinimumSectionLength
                ? Language.SpellCheck.Language.Detect(StringBuilderCache.GetStringAndRelease(str)
                    .ToLowerInvariant())
                : "eng";
        }

        public static string Detect(ImmutableArray<TokenizedWordGroup> groups)
        {
            var str = StringBuilderCache.Acquire(16);
            foreach (var wordGroup in groups)
            {
                if (str.Length >= LengthThreshold)
                {
                    break;
                }

                foreach (var word in wordGroup.Words)
                {
                    // This overload takes each word's ready-made Text instead of rebuilding it
                    // from tokens.
                    str.Append(word.Text);
                    str.Append(' ');
                }
            }

            return str.Length > MinimumSectionLength
                ? Language.SpellCheck.Language.Detect(StringBuilderCache.GetStringAndRelease(str)
                    .ToLowerInvariant())
                : "eng";
        }
    }
}
