/*
 * Rejoins words that were split apart, using an English spell checker. The scan goes left to right
 * and tries to merge three neighbours first, then two; if neither merge fits, the word passes
 * through unchanged. A merge needs every character to be a letter and the joined text to be
 * spelled correctly. A pair is also refused when both halves are already correct words, and three
 * single-letter words are never merged. Merged tokens are concatenated with no space.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data.Utils;
using static UiPath.TorvaVio.Language.SpellCheck;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.NLP
{
    internal sealed class DictionaryMerger : WordMerger
    {
        protected override IEnumerable<LineWord> MergeWords(ImmutableArray<LineWord> words, ProcessingSource processingSource)
        {
            var i = 0;
            // The loop stops before the last word, which is handled after the loop when no merge
            // consumed it.
            while (i < words.Length - 1)
            {
                var word = words[i];
                var nextWord = words[i + 1];

                if (i < words.Length - 2)
                {
                    var nextNextWord = words[i + 2];

                    // Worked example: "in", "for", "mation" are all letters and "information"
                    // passes the checker, so the three become one word.
                    if (CanBeMerged(word, nextWord, nextNextWord))
                    {
                        yield return MakeWord(word, nextWord, nextNextWord);
                        // Skips the three consumed words.
                        i += 2;
                        ++i;
                        continue;
                    }
                }

                if (CanBeMerged(word, nextWord))
                {
                    yield return MakeWord(word, nextWord);
                    // Together with the increment at the end of the loop, this skips both merged
                    // words.
                    ++i;
                }
                else
                {
                    yield return word;
                }

                ++i;
            }

            // After a final pair or triple merge, i ends past the last index and nothing is left
            // over. Otherwise the unconsumed last word is emitted here. Empty input emits nothing,
            // and a single word is emitted as is.
            if (i == words.Length - 1)
            {
                yield return words[i];
            }
        }

        private LineWord MakeWord(params LineWord[] pieces)
        {
            return BuildWord(pieces.ToImmutableArray());
        }

        private static bool CanBeMerged(params LineWord[] words)
        {
            if (words.Length == 3)
            {
                // Three single-character words, such as letters spaced out for emphasis, are never
                // joined.
                if (System.Array.TrueForAll(words, w => w.Text.Length == 1))
                {
                    return false;
                }
            }

            var characters = words.SelectMany(w => w.Tokens.Select(t => t.Char)).ToArray();

            if (!System.Array.TrueForAll(characters, char.IsLetter))
            {
                return false;
            }

            var candidate = new string(characters);

            if (!Checker.IsSpelledCorrectly(candidate, "eng"))
            {
                return false;
            }

            if (words.Length < 3)
            {
                // For pairs, if the checker accepts both halves, they stay apart even though the
                // joined text is also a word, as with "to" and "day".
                if (System.Array.TrueForAll(words, w => Checker.IsSpelledCorrectly(w.Text, "eng")))
                {
                    return false;
                }
            }

            return true;
        }

        protected override LineWord BuildWordFromSameLineTokens(ImmutableArray<LineWord> pieces)
        {
            // The capacity equals the total token count, which MoveToImmutable requires when it
            // freezes the builder.
            var tokens = ImmutableArray.CreateBuilder<Token>(pieces.Sum(w => w.Tokens.Length));

            foreach (var piece in pieces)
            {
                tokens.AddRange(piece.Tokens);
            }

            var polygon = pieces.Select(p => p.Polygon).Merge();
            var visualLineNumber = ComputeLineNumberForMerge(pieces);
            return new LineWord(tokens.MoveToImmutable(), polygon, pieces.First().Context, visualLineNumber);
        }
    }
}
