/*
 * Builds a single LineWord from a run of tokens, replacing 'I' and 'l' with '1' when the text
 * reads like a number misread by OCR. The word's polygon comes from TokenWordFinder and its line
 * number from WordBuilder.GetLineNumber. Correct only forwards to the composed-word merge in
 * WordBuilder.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Text.RegularExpressions;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Digitization.Tokenization.DOM.NLP;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders
{
    internal static class WordAutoCorrect
    {
        public static ImmutableArray<LineWord> Correct(
            ImmutableArray<LineWord> words,
            ProcessingSource processingSource)
        {
            return NLP.WordBuilder.MergeComposedWords(words, processingSource);
        }

        /// <summary>
        /// Matches a digit run with 'I' or 'l' in it. One form starts at a word boundary with
        /// optional digits, the letter, an optional ',' or '.', then digits, as in 'l5' or 'I.5'.
        /// The other is digits followed by the letter at a word end, as in '2l'. Text without
        /// digits never matches.
        /// </summary>
        private static readonly Regex s_mistakenCharsRegex =
            new Regex(@"(?:\b\d*[Il][,\.]?\d+)|(?:\d+[Il]\d*\b)", RegexOptions.Compiled);

        public static ImmutableArray<LineWord> TryFixOcrErrors(
            ImmutableArray<Token> tokens,
            ImmutableArray<OriginalWord> originalWordsFromSource,
            TokenContext context,
            float skewAngle,
            bool useWordIndex,
            int lineNumber,
            HashSet<LineWord> wordsWithBaseLineNumber)
        {
            var polygon = TokenWordFinder.FindBestPolygon(
                tokens, originalWordsFromSource, useWordIndex, skewAngle
            );
            // The flag is a cheap pre-check, so the regex runs only when one of the two letters is
            // present.
            bool hasMistakableChar = false;
            var str = StringBuilderCache.Acquire(16);
            foreach (var currentChar in tokens)
            {
                hasMistakableChar |= currentChar.Char == 'I' || currentChar.Char == 'l';
                str.Append(currentChar.Char);
            }

            // Reads the text and returns the builder to the cache in one call.
            var text = StringBuilderCache.GetStringAndRelease(str);
            if (hasMistakableChar && s_mistakenCharsRegex.IsMatch(text))
            {
                // Once the text matches, every 'I' and 'l' in the word becomes '1', keeping box,
                // confidence and word index, so 'l5' turns into '15'.
                var correctedMappedTokens = ImmutableArray.CreateBuilder<Token>(tokens.Length);
                foreach (var token in tokens)
                {
                    if (token.Char == 'I' || token.Char == 'l')
                    {
                        correctedMappedTokens.Add(Token.Create('1', token.Box, token.OcrConfidence, token.WordIndex));
                    }
                    else
                    {
                        correctedMappedTokens.Add(token);
                    }
                }

                var correctedTokens = correctedMappedTokens.MoveToImmutable();
                // The line number is computed from the corrected tokens together with the polygon
                // found earlier.
                return ImmutableArray.Create(new LineWord(correctedTokens, polygon, context,
                    WordBuilder.GetLineNumber(correctedTokens, polygon, lineNumber, wordsWithBaseLineNumber)));
            }

            // Without a match the tokens are used unchanged, and either way exactly one word is
            // returned.
            return ImmutableArray.Create(new LineWord(tokens, polygon, context,
                WordBuilder.GetLineNumber(tokens, polygon, lineNumber, wordsWithBaseLineNumber)));
        }
    }
}
