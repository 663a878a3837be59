/*
 * Merges words whose space-joined text falls inside a regex match into single words. The text is
 * built with exactly one space between words, so each word's start offset is tracked by adding its
 * length plus one. GetValidMatches and MergeWords both walk words and matches in that shared
 * coordinate, assuming matches arrive in increasing order of Index. Matches are filtered first:
 * those spanning words too far apart, or ending between two digits, are dropped. Subclasses supply
 * the matching function through the protected constructor.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text.RegularExpressions;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.NLP
{
    internal class RegexWordMerger : WordMerger
    {
        private readonly System.Func<string, IEnumerable<Match>> _expression;

        /// <summary>
        /// The function maps the joined text to its matches.
        /// </summary>
        protected RegexWordMerger(System.Func<string, IEnumerable<Match>> expression) => _expression = expression;

        protected override IEnumerable<LineWord> MergeWords(ImmutableArray<LineWord> words, ProcessingSource processingSource)
        {
            string text = BuildText(words);
            IEnumerable<Match> validMatches = GetValidMatches(_expression(text), words, text);

            var wordIndex = 0;
            var textIndex = 0;
            foreach (Match match in validMatches)
            {
                // Words starting before the match are copied unchanged; if a match begins inside a
                // word, that word is copied here and the merged piece starts with the next word.
                while (textIndex < match.Index)
                {
                    LineWord word = words[wordIndex++];

                    yield return word;
                    textIndex += word.Text.Length + 1;
                }

                ImmutableArray<LineWord>.Builder pieces = ImmutableArray.CreateBuilder<LineWord>();
                // Every word that starts before the match end joins the piece, so a match ending
                // inside a word pulls the whole word in.
                while (textIndex < match.Index + match.Length)
                {
                    LineWord word = words[wordIndex++];

                    pieces.Add(word);
                    textIndex += word.Text.Length + 1;
                }

                // Pieces stay empty when the match lay entirely inside a word already emitted.
                if (pieces.Any())
                {
                    yield return BuildWord(pieces.ToImmutable());
                }
            }

            for (int i = wordIndex; i < words.Length; i++)
            {
                yield return words[i];
            }
        }

        private static string BuildText(ImmutableArray<LineWord> words)
        {
            // The trailing space is removed so the text length equals the word lengths plus one
            // space per gap.
            var sb = StringBuilderCache.Acquire();

            foreach (LineWord word in words)
            {
                sb.Append(word.Text);
                sb.Append(' ');
            }

            if (sb.Length > 0)
            {
                sb.Remove(sb.Length - 1, 1);
            }

            return StringBuilderCache.GetStringAndRelease(sb);
        }

        private static IEnumerable<Match> GetValidMatches(IEnumerable<Match> matches, ImmutableArray<LineWord> words, string text)
        {
            int wordIndex = 0;
            int textIndex = 0;
            
            foreach (Match match in matches)
            {
                while (textIndex < match.Index)
                {
                    LineWord word = words[wordIndex++];
                    textIndex += word.Text.Length + 1;
                }

                // The word just skipped already covered the whole match, so the match is passed
                // through without the distance and digit checks.
                if (textIndex > match.Index + match.Length)
                {
                    yield return match;
                    continue;
                }

                // wordIndex now points at the first word starting at or after the match start.
                if (MatchIsOk(match, words, wordIndex, text))
                {
                    yield return match;
                }
            }
        }

        private static bool MatchIsOk(Match match, ImmutableArray<LineWord> words, int wordIndex, string text)
        {
            // matchIndex counts matched characters covered so far; each further word the match
            // reaches must sit within the gap limit taken from the first matched word.
            var matchIndex = words[wordIndex].Text.Length;
            var maxMergeDistance = GetMaxMergeDistance(words[wordIndex]);
            while (matchIndex < match.Length && words.Length - 1 > wordIndex)
            {
                if (!AreCloseEnough(words[wordIndex], words[wordIndex + 1], maxMergeDistance))
                {
                    return false;
                }

                wordIndex++;
                matchIndex += words[wordIndex].Text.Length + 1; // 1 is for whitespace
            }

            if (MatchEndsInTheMiddleOfANumber(match, text))
            {
                return false;
            }

            return true;
        }

        private static double GetMaxMergeDistance(LineWord word)
        {
            int tokensCount = word.Tokens.Length;

            // Allows 5.5 average token widths of the first matched word.
            return word.Box.Width / tokensCount * 5.5;
        }

        private static bool AreCloseEnough(LineWord firstWord, LineWord secondWord, double allowedDistance)
        {
            var horizontalSpaceBetweenWords = secondWord.Box.Left - firstWord.Box.Right;
            return horizontalSpaceBetweenWords < allowedDistance;
        }

        private static bool MatchEndsInTheMiddleOfANumber(Match match, string text)
        {
            // Index of the last matched character; nothing follows it when it is the last
            // character of the text, and an empty match at position 0 gives -1.
            var index = match.Index + match.Length - 1;
            if (index < 0 || index == text.Length - 1)
            {
                return false;
            }

            // Example: in "12 345", a match ending at '3' is rejected because '4' follows it.
            return char.IsDigit(text[index]) && char.IsDigit(text[index + 1]);
        }
    }
}
