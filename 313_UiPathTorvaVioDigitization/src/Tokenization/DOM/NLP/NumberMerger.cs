/*
 * Joins neighbouring words of one line into single numeric words. It handles a currency sign with
 * the amount after it, digit groups split around '.' or ',', runs of digit words, and a lone '-'
 * with a following word that starts with '1'. The scan goes left to right and compares each word
 * with the last output piece, so a merged piece can keep growing across several words. Every
 * decision is made from token box gaps and widths, with thresholds that differ for Pdf input and
 * react to the digit '1' beside a gap. Outside Pdf input, separator merges only accept '1' as the
 * digit next to the separator.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.NLP
{
    internal sealed class NumberMerger : WordMerger
    {
        /// <summary>
        /// Scales gap thresholds: it widens the separator threshold when the digit before the
        /// separator is '1' and the right word does not start with '1', and narrows the digit-gap
        /// limit when neither side of the gap is '1'.
        /// </summary>
        private const double NonOneToOneWidthRatio = 1.8;

        protected override IEnumerable<LineWord> MergeWords(ImmutableArray<LineWord> words, ProcessingSource processingSource)
        {
            // Output never holds more pieces than input words, hence the capacity; Merge in the
            // base class guarantees at least two words, so words[0] exists.
            ImmutableArray<LineWord>.Builder pieces = ImmutableArray.CreateBuilder<LineWord>(words.Length);
            pieces.Add(words[0]);

            for (int i = 1; i < words.Length; i++)
            {
                LineWord word = words[i];
                // Comparing with the last piece rather than words[i - 1] lets merges chain: "12"
                // and ",345" become "12,345", which is then tested against ",678".
                LineWord last = pieces.Last();

                if (IsCurrencyCase(last, word) ||
                    IsSeparatorCase(last, word, processingSource) ||
                    IsConsecutiveDigitsCase(last, word, processingSource))
                {
                    // Even when a case matches, words farther apart than AreCloseEnough allows
                    // stay separate and fall through to the minus test.
                    if (AreCloseEnough(last, word))
                    {
                        pieces[pieces.Count - 1] = MergeWords(last, word);
                        continue;
                    }
                }

                // The minus test needs a following word; the minus is judged against the last
                // piece on its left and the word on its right.
                if (i < words.Length - 1)
                {
                    LineWord next = words[i + 1];
                    if (IsMinusCase(word, next, last))
                    {
                        pieces.Add(MergeWords(word, next));
                        // The next word is already inside the merged piece, so the loop skips it.
                        i++;
                        continue;
                    }
                }
                
                pieces.Add(word);
            }

            return pieces;
        }

        private static bool IsCurrencyCase(LineWord left, LineWord right)
        {
            // Only words that are exactly "$", "€" or "£" count as currency signs, and the right
            // word must begin with a digit.
            return (left.Text == "$" || left.Text == "€" || left.Text == "£")
                && char.IsDigit(right.Text[0]);
        }

        /// <summary>
        /// Matches either a right word that starts with a separator after a left word ending in a
        /// digit, or a left word ending in a separator, not an abbreviation, followed by a word
        /// starting with a digit.
        /// </summary>
        private static bool IsSeparatorCase(LineWord left, LineWord right, ProcessingSource processingSource)
        {
            char leftChar = left.Text[left.Text.Length - 1];
            char rightChar = right.Text[0];

            bool containsCorrectSeparators =
                (IsSeparator(rightChar) && IsDigitForSeparatorCase(leftChar, processingSource)) ||
                (IsSeparator(leftChar) && IsNotAbbreviation(left) && IsDigitForSeparatorCase(rightChar, processingSource));

            // When the separator ends a multi-character left word, the merge is refused if the
            // separator sits relatively close to the token before it compared with its gap to the
            // right word.
            bool leftTokenIsFarFromSeparator = !IsSeparator(leftChar) ||
                left.Text.Length == 1 ||
                !SeparatorIsCloserToTheLeft(left, right, processingSource);

            return containsCorrectSeparators && leftTokenIsFarFromSeparator;
        }

        /// <summary>
        /// A left word ending in a separator is treated as numeric if it is the separator alone or
        /// the character before it is a digit: "12." passes, "No." does not.
        /// </summary>
        private static bool IsNotAbbreviation(LineWord word) => word.Text.Length == 1 || char.IsDigit(word.Text[word.Text.Length - 2]);

        /// <summary>
        /// Pdf input accepts any digit; other sources accept only '1'.
        /// </summary>
        private static bool IsDigitForSeparatorCase(char c, ProcessingSource processingSource)
        {
            if (processingSource == ProcessingSource.Pdf)
            {
                return char.IsDigit(c);
            }

            return c == '1';
        }

        /// <summary>
        /// Divides the gap between the last-but-one token and the separator by the gap from the
        /// separator to the right word. Example outside Pdf: gaps 1 and 4 give 0.25 &lt; 0.5, so
        /// the separator counts as closer to the left. Callers skip single-character left words
        /// before reaching this.
        /// </summary>
        private static bool SeparatorIsCloserToTheLeft(LineWord left, LineWord right, ProcessingSource processingSource)
        {
            Token separator = left.Tokens.Last();
            Token beforeSeparator = left.Tokens[left.Tokens.Length - 2];
            
            double distanceBetweenSeparatorAndLeft = separator.Box.HorizontalSpaceBetween(beforeSeparator.Box);
            double distanceBetweenTokenOnLeftSideAndTokenOnRightSide = separator.Box.HorizontalSpaceBetween(right.Box);

            double separatorThreshold = ComputeSeparatorThreshold(separator, beforeSeparator, left, right, processingSource);

            return distanceBetweenSeparatorAndLeft / distanceBetweenTokenOnLeftSideAndTokenOnRightSide < separatorThreshold;
        }

        /// <summary>
        /// Outside Pdf the threshold is 0.5. For Pdf it starts near 0.38 and is multiplied by 1.8
        /// when the digit before the separator is '1' and the right word does not start with '1'.
        /// It is multiplied again by the ratio of the gap before that '1' to the gap after it, when
        /// that ratio exceeds 1. Example: gaps 3 and 2 give 0.38 × 1.8 × 1.5 ≈ 1.03.
        /// </summary>
        private static double ComputeSeparatorThreshold(Token separator, Token beforeSeparator, LineWord left, LineWord right, ProcessingSource processingSource)
        {
            var separatorThreshold = 0.5;
            if (processingSource == ProcessingSource.Pdf)
            {
                separatorThreshold = 0.38f; 
                if (right.Text[0] != '1' && beforeSeparator.Char == '1')
                {
                    separatorThreshold *= NonOneToOneWidthRatio;
                    if (left.Tokens.Length > 2)
                    {
                        var beforeBeforeSeparatorDistance = left.Tokens[left.Tokens.Length - 3].Box
                            .HorizontalSpaceBetween(beforeSeparator.Box);
                        var beforeSeparatorSeparatorDistance = beforeSeparator.Box
                            .HorizontalSpaceBetween(separator.Box);

                        var beforeBeforeSeparatorSeparatorRatio = beforeBeforeSeparatorDistance / beforeSeparatorSeparatorDistance;

                        if (beforeBeforeSeparatorSeparatorRatio > 1)
                        {
                            separatorThreshold *= beforeBeforeSeparatorSeparatorRatio;
                        }
                    }
                }
            }

            return separatorThreshold;
        }

        /// <summary>
        /// Both sides of the join must be digits and the gap must pass DistanceIsSmall.
        /// </summary>
        private static bool IsConsecutiveDigitsCase(LineWord left, LineWord right, ProcessingSource processingSource)
        {
            var leftChar = left.Text[left.Text.Length - 1];

            return char.IsDigit(right.Text[0]) &&
                char.IsDigit(leftChar) &&
                DistanceIsSmall(left, right, processingSource);
        }

        private static bool IsSeparator(char c) => c == '.' || c == ',';

        /// <summary>
        /// Merges a lone "-" with the next word when that word starts with '1', the gap to it is
        /// under the width of the minus token, and that gap is under half the gap to the piece on
        /// the left.
        /// </summary>
        private static bool IsMinusCase(LineWord word, LineWord next, LineWord previous) =>
            next.Text[0] == '1' && word.Text == "-" && IsCloseToNext(word, next) && IsCloserToNext(word, next, previous);
        
        private static bool IsCloseToNext(LineWord word, LineWord next)
        {
            return word.Box.HorizontalSpaceBetween(next.Box) < word.Tokens[word.Tokens.Length - 1].Box.Width;
        }

        private static bool IsCloserToNext(LineWord word, LineWord next, LineWord previous)
        {
            var distanceBetweenWordAndPrevious = word.Box.HorizontalSpaceBetween(previous.Box);

            return word.Box.HorizontalSpaceBetween(next.Box) < distanceBetweenWordAndPrevious * 0.5;
        }

        /// <summary>
        /// If either word has one token, the limit is the average token width of both words times
        /// 3, or 2.5 for Pdf; example widths 6, 6, 8 give 6.67 × 3 = 20. Otherwise both words have
        /// at least two tokens, so the gap arrays are non-empty and Max is defined. The limit is
        /// then 2.5 times the largest inner gap, divided by 1.8 when neither side of the join is
        /// '1'.
        /// </summary>
        private static bool DistanceIsSmall(LineWord left, LineWord right, ProcessingSource processingSource)
        {
            double distanceBetweenSelectedWords = left.Box.HorizontalSpaceBetween(right.Box);

            var leftRightSameDistance = left.Tokens.Length == 1 || right.Tokens.Length == 1;
            var leftRightNonOne = left.Tokens.Last().Char != '1' && right.Tokens.First().Char != '1';

            if (leftRightSameDistance)
            {
                var averageWordWidth = left.Tokens
                    .Select(t => t.Box.Width)
                    .Concat(right.Tokens.Select(t => t.Box.Width))
                    .Average();

                var multiplicationFactor = 3d;
                if (processingSource == ProcessingSource.Pdf)
                {
                    multiplicationFactor = 2.5;
                }

                return distanceBetweenSelectedWords < averageWordWidth * multiplicationFactor;
            }

            var horizontalSpacesOfLeftTokens = HorizontalSpacesBetween(left.Tokens);
            var horizontalSpacesOfRightTokens = HorizontalSpacesBetween(right.Tokens);

            var maximumDistanceBetweenTokens = horizontalSpacesOfLeftTokens.Concat(horizontalSpacesOfRightTokens).Max();

            if (leftRightNonOne)
            {
                return distanceBetweenSelectedWords.LessOrEqual(maximumDistanceBetweenTokens * 2.5 / NonOneToOneWidthRatio);
            }
            else
            {
                return distanceBetweenSelectedWords.LessOrEqual(maximumDistanceBetweenTokens * 2.5);
            }
        }

        /// <summary>
        /// Tokens are concatenated with no space token between them, unlike
        /// BuildWordFromSameLineTokens; the left word's context is kept.
        /// </summary>
        private static LineWord MergeWords(LineWord last, LineWord word)
        {
            ImmutableArray<Token>.Builder tokens = ImmutableArray.CreateBuilder<Token>(last.Tokens.Length + word.Tokens.Length);
            tokens.AddRange(last.Tokens);
            tokens.AddRange(word.Tokens);
            Polygon polygon = last.Polygon.Merge(word.Polygon);
            var lineNumber = ComputeLineNumberForMerge(new[] { last, word });
            return new LineWord(tokens.MoveToImmutable(), polygon, last.Context, lineNumber);
        }

        /// <summary>
        /// n tokens give n - 1 gaps between consecutive boxes; at least one token is needed for
        /// tokens[0].
        /// </summary>
        private static double[] HorizontalSpacesBetween(ImmutableArray<Token> tokens)
        {
            double[] spaces = new double[tokens.Length - 1];
            Box previous = tokens[0].Box;

            for (int i = 1; i < tokens.Length; i++)
            {
                spaces[i - 1] = previous.HorizontalSpaceBetween(tokens[i].Box);
                previous = tokens[i].Box;
            }

            return spaces;
        }

        /// <summary>
        /// Allows 13 average character widths of the word. Example: width 40 over 4 tokens gives 10
        /// per character, so the limit is 130.
        /// </summary>
        private static double GetMaxMergeDistance(LineWord word)
        {
            var avgCharLength = word.Box.Width / word.Tokens.Length;

            return 13 * avgCharLength;
        }

        /// <summary>
        /// The limit comes from the word with the longer text, with ties going to the second word.
        /// The gap is a plain Left minus Right, so overlapping boxes give a negative gap and always
        /// pass.
        /// </summary>
        private static bool AreCloseEnough(LineWord firstWord, LineWord secondWord)
        {
            var (longestWord, _) = firstWord.Text.Length > secondWord.Text.Length ? (firstWord, secondWord) : (secondWord, firstWord);
            var allowedHorizontalSpace = GetMaxMergeDistance(longestWord);

            var horizontalSpaceBetweenWords = secondWord.Box.Left - firstWord.Box.Right;
            var horizontalSpaceBetweenWordsInPixels = horizontalSpaceBetweenWords;

            return horizontalSpaceBetweenWordsInPixels < allowedHorizontalSpace;
        }
    }
}
