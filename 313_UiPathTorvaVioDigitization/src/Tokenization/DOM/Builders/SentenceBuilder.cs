/*
 * Splits ordered lines into sentences by walking words one at a time and cutting after a word that
 * ends with '.', '!' or '?' when the nearby characters and words support a real sentence end.
 * Pending words accumulate in one builder across line boundaries, so a sentence can span lines. A
 * line that looks like a table-of-contents entry flushes the pending words and becomes a sentence
 * of its own. Whatever is still pending after the last line is emitted as a final sentence.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.TorvaVio.Digitization.Tokenization.DOM.NLP;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;
using UiPath.TorvaVio.Digitization.Tokenization.DOM.NLP.Helpers;
using UiPath.TorvaVio.Language;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders
{
    internal static class SentenceBuilder
    {
        /// <summary>
        /// Number of consecutive '.' tokens in one line that marks it as a table-of-contents entry;
        /// the count continues across word boundaries and resets on any other character.
        /// </summary>
        private const int ChainedDotsForTocThreshold = 20;
        /// <summary>
        /// A candidate needs at least this many words before a terminator can close it, so 'Fig.
        /// 2.' (two words) stays attached to what follows.
        /// </summary>
        private const int ValidSentenceWordCountThreshold = 3;

        public static ImmutableArray<Sentence> BuildSentences(ImmutableArray<Line> lines)
        {
            return Build(lines).ToImmutableArray();
        }

        private static IEnumerable<Sentence> Build(ImmutableArray<Line> lines)
        {
            var current = ImmutableArray.CreateBuilder<LineWord>();
            foreach (var line in lines)
            {
                // Assume each line with toc items is a sentence itself.
                if (IsTocEntry(line))
                {
                    // Pending words are emitted first so the entry keeps its place in reading
                    // order.
                    if (current.Any())
                    {
                        yield return new Sentence(current.ToImmutable());
                        current.Clear();
                    }

                    yield return new Sentence(line.Words);
                    continue;
                }

                for (int wordIndex = 0; wordIndex < line.Words.Length; wordIndex++)
                {
                    var word = line.Words[wordIndex];
                    current.Add(word);

                    // All three checks must pass. For example, in 'It was born in the U.S. Army'
                    // the word 'U.S.' ends in '.', but the character before that dot is 'S', so no
                    // cut is made there.
                    if (LooksLikeProperSentence(current)
                        && CharBeforeTerminatorLooksValid(line.Words, wordIndex)
                        && LooksLikeEndOfSentence(line.Words, wordIndex)
                    )
                    {
                        yield return new Sentence(current.ToImmutable());
                        current.Clear();
                    }
                }
            }

            // Trailing words without a terminator still form a sentence.
            if (current.Any())
            {
                yield return new Sentence(current.ToImmutable());
            }
        }

        private static bool IsTocEntry(Line line)
        {
            int chainedDots = 0;
            foreach (var word in line.Words)
            {
                foreach (var token in word.Tokens)
                {
                    if (token.Char != '.')
                    {
                        chainedDots = 0;
                        continue;
                    }

                    chainedDots += 1;
                    if (chainedDots >= ChainedDotsForTocThreshold)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Reads the last token of the last word, so every word is expected to hold at least one
        /// token.
        /// </summary>
        private static bool LooksLikeProperSentence(ImmutableArray<LineWord>.Builder sentence)
            => sentence.Count >= ValidSentenceWordCountThreshold
                && IsEndOfSentence(sentence.Last().Tokens.Last().Char);

        /// <summary>
        /// Looks at the character just before the terminator: the second-to-last token of the word,
        /// or, for a one-token word, the last token of the previous word. Non-letters and lowercase
        /// letters pass, while any other letter, such as an uppercase initial, blocks the cut. A
        /// one-token word at the start of a line has no previous character and passes.
        /// </summary>
        private static bool CharBeforeTerminatorLooksValid(ImmutableArray<LineWord> lineWords,
            int wordIndex)
        {
            var word = lineWords[wordIndex];
            var hasPrevChar = false;
            var prevChar = Token.Space;
            if (word.Tokens.Length > 1)
            {
                prevChar = word.Tokens[word.Tokens.Length - 2];
                hasPrevChar = true;
            }
            else if (wordIndex > 0)
            {
                prevChar = lineWords[wordIndex - 1].Tokens.Last();
                hasPrevChar = true;
            }

            var valid = hasPrevChar && (!char.IsLetter(prevChar.Char) || char.IsLower(prevChar.Char));
            return !hasPrevChar || valid;
        }

        /// <summary>
        /// The last word of a line always counts as a sentence end; elsewhere the next word must
        /// look like a sentence start and the current word must not be an abbreviation.
        /// </summary>
        private static bool LooksLikeEndOfSentence(ImmutableArray<LineWord> lineWords, int wordIndex)
        {
            if (wordIndex == lineWords.Length - 1)
                return true;

            return WordAfterTerminatorLooksValid(lineWords, wordIndex)
                && !AbbreviationDetector.IsAbbreviation(lineWords[wordIndex].Text);
        }

        private static bool WordAfterTerminatorLooksValid(ImmutableArray<LineWord> lineWords,
            int wordIndex)
        {
            if (wordIndex >= lineWords.Length - 1)
                return true;

            var nextWord = lineWords[wordIndex + 1];
            // After 'ended.', a next word 'Then' or '(3)' qualifies, the latter because a digit
            // anywhere counts as a number, while 'then' does not.
            return StartsWithUpperLetter(nextWord)
                || IsNumber(nextWord);
        }

        private static bool IsNumber(LineWord word) => word.Text.Any(char.IsDigit);

        private static bool StartsWithUpperLetter(LineWord word)
            => char.IsUpper(word.Tokens.First().Char);

        private static bool IsEndOfSentence(char @char)
            => @char == '.' || @char == '!' || @char == '?';
    }
}
