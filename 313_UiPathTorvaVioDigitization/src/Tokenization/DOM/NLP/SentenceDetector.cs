/*
 * Tests whether a text string reads as a full sentence. It must start with an uppercase letter or
 * a digit, be mostly letters with few digits, have more than two space-separated words, and end
 * with '.', '!' or '?' on a last word that AbbreviationDetector does not flag. The cheap character
 * checks run before the string is split.
 */
using System.Collections.Immutable;
using System.Linq;
using UiPath.TorvaVio.Data.DocumentModel;
using UiPath.TorvaVio.Digitization.OCR;
using UiPath.TorvaVio.Digitization.Tokenization.DOM.NLP.Helpers;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.NLP
{
    internal static class SentenceDetector
    {
        public static bool IsSentence(string text)
        {
            // Text must be non-empty, because StartsWithUpperCaseOrNumber reads text[0] directly.
            Check.NotEmpty(text, nameof(text));

            if (!HasMandatoryProperties(text))
            {
                return false;
            }

            // Only spaces are trimmed, and consecutive inner spaces produce empty entries that
            // still count as words.
            var words = text.Trim(' ').Split(' ').ToImmutableArray();
            return HasEnoughWords(words) && EndsAppropriately(words);
        }

        private static bool HasMandatoryProperties(string text)
        {
            return StartsWithUpperCaseOrNumber(text) && HasLetters(text);
        }

        private static bool StartsWithUpperCaseOrNumber(string text)
        {
            char firstChar = text[0];
            return char.IsLetter(firstChar) ? char.IsUpper(firstChar) : char.IsDigit(firstChar);
        }

        private static bool HasLetters(string text)
        {
            int letterCount = text.Count(c => char.IsLetter(c));
            return letterCount > 0.5 * text.Length &&
                text.Count(c => char.IsDigit(c)) < 0.45 * letterCount;
        }

        private static bool EndsAppropriately(ImmutableArray<string> words)
        {
            var last = words.Last();

            // The last word is non-empty after the trim, so last.Last() has a character to read.
            return IsEndOfSentence(last.Last()) && !AbbreviationDetector.IsAbbreviation(last);
        }

        private static bool IsEndOfSentence(char character) =>
            character == '.' ||
            character == '!' ||
            character == '?';

        /// <summary>
        /// At least three words are needed; "Stop now." fails with two.
        /// </summary>
        private static bool HasEnoughWords(ImmutableArray<string> words) => words.Length > 2;
    }
}
