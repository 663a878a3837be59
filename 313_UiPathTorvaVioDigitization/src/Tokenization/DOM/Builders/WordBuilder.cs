/*
 * Groups one line's raw tokens into words. BuildWords takes the average token width and finds the
 * characters that are drawn narrow; their boxes are widened before gaps are measured. From the
 * statistics of those gaps it derives a break distance. It then walks the tokens and closes a word
 * when the gap is large enough or the template word index changes. MakeWord may split each group
 * in two at a special pattern, or send OCR text to autocorrection, and gives every word a polygon
 * and a line number. The finished list then goes through WordAutoCorrect.Correct.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.DocumentProcessing.Contracts;
using UiPath.DocumentProcessing.Contracts.Dom;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Digitization.Tokenization.Data;
using UiPath.TorvaVio.Digitization.Tokenization.DOM.NLP;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders
{
    internal static class WordBuilder
    {
        public static ImmutableArray<LineWord> BuildWords(ImmutableArray<RawToken> tokens,
            ImmutableArray<OriginalWord> originalWordsFromSource, TokenizationContext context, bool useWordIndex, int lineNumber, HashSet<LineWord> wordsWithBaseLineNumber)
        {
            // ReSharper disable PossibleMultipleEnumeration
            if (tokens.IsDefaultOrEmpty)
            {
                // Empty input is rejected here because the average width below divides by the
                // token count.
                throw new ArgumentException("tokens array must not be empty", nameof(tokens));
            }

            var averageTokenWidth = ComputeAverageTokenWidth(tokens);

            var smallTokens = BuildSmallTokensSet(tokens, averageTokenWidth);

            // token is a word break if the number of unrecognized tokens (determined by char width) in between is high
            var wordBreakDistance = ComputeSpaceBreakDistance(tokens, averageTokenWidth, smallTokens);

            var words = ImmutableArray.CreateBuilder<LineWord>();

            var word = ImmutableArray.CreateBuilder<Token>();

            // Holds the context of the first token of the current word and is reset each time a
            // word is closed.
            TokenContext wordContext = null;

            // Holds the WordIndex of the previous token; -1 means no token has been seen yet or
            // that token has no template word index.
            var wordId = -1;
            foreach (var token in tokens)
            {
                if (word.Count > 0)
                {
                    var distance = Distance(word.Last(), token.Token, averageTokenWidth, smallTokens);

                    // checking if a new word begins
                    var isValidWordId = wordId == -1 && token.Token.WordIndex == -1;
                    // && binds tighter than ||, so the gap test applies only when both the
                    // previous and the current token have WordIndex -1, while any change of
                    // WordIndex forces a break whatever the gap; for indexes 3, 3, 4 a break comes
                    // before the third token.
                    var areTokensNotPartOfTheSameTemplateWord = wordId != token.Token.WordIndex;

                    if (isValidWordId && PrecisionComparer.GreaterOrEqual(distance, wordBreakDistance) || areTokensNotPartOfTheSameTemplateWord)
                    {
                        words.AddRange(MakeWord(word.ToImmutable(), originalWordsFromSource, wordContext, context, useWordIndex, lineNumber, wordsWithBaseLineNumber));
                        word.Clear();
                        wordContext = null;
                    }
                }

                word.Add(token.Token);

                wordId = token.Token.WordIndex;

                // ??= keeps the context of the word's first token, even when later tokens carry a
                // different one.
                wordContext ??= token.Context;
            }

            // The last group is always non-empty here, because the input has at least one token
            // and no break follows the final token.
            words.AddRange(MakeWord(word.ToImmutable(), originalWordsFromSource, wordContext, context, useWordIndex, lineNumber, wordsWithBaseLineNumber));
            
            return WordAutoCorrect.Correct(words.ToImmutable(), context.ProcessingSource);
            // ReSharper restore PossibleMultipleEnumeration
        }

        private static ImmutableArray<LineWord> MakeWord(ImmutableArray<Token> word,
            ImmutableArray<OriginalWord> originalWordsFromSource,
            TokenContext tokenContext,
            TokenizationContext context,
            bool useWordIndex,
            int lineNumber,
            HashSet<LineWord> wordsWithBaseLineNumber)
        {
            // Splitting data like "FacturiÎn205tr" for example, by finding the of
            if (SpecialCasesHandler.IsTwoMergedWordStartingWithOf(word))
            {
                // The first two tokens become the first word and the rest the second; the polygon
                // for the whole group is found once and cut at token position 2.
                var wordFirst = ImmutableArray.Create(word[0], word[1]);
                var wordSecond = ImmutableArray.Create(word, 2, word.Length - 2);

                var (wordFirstPolygon, wordSecondPolygon) = TokenWordFinder.FindBestPolygon(word, originalWordsFromSource, useWordIndex, context.SkewAngle).Split(2, word.Length);

                return ImmutableArray.Create(
                    new LineWord(wordFirst, wordFirstPolygon, tokenContext, GetLineNumber(wordFirst, wordFirstPolygon, lineNumber, wordsWithBaseLineNumber)),
                    new LineWord(wordSecond, wordSecondPolygon, tokenContext, GetLineNumber(wordSecond, wordSecondPolygon, lineNumber, wordsWithBaseLineNumber)));
            }

            // Splitting data like "FacturaNr:765334134" for example, by finding token ':'
            if (word.Length >= 5)
            {
                // The colon must sit at position 2 through Length-3, so at least two tokens
                // precede it and two follow. Every token before it must be a letter and the next
                // one a letter or digit. For example "Nr:12345" splits into "Nr:" and "12345".
                var index = -1;

                for (var i = 2; i < word.Length - 2; i++)
                {
                    if (word[i].Char == ':')
                    {
                        var isLet = true;

                        for (var j = 0; j < i; j++)
                        {
                            if (!char.IsLetter(word[j].Char))
                            {
                                isLet = false;
                                break;
                            }
                        }

                        if (isLet && char.IsLetterOrDigit(word[i + 1].Char))
                        {
                            index = i;
                            break;
                        }
                    }
                }

                if (index > -1)
                {
                    // The colon stays with the first word, which is why both the take and the
                    // polygon split use index + 1.
                    var firstWord = word.Take(index + 1).ToImmutableArray();
                    var secondWord = word.Skip(index + 1).ToImmutableArray();

                    var (firstWordPolygon, secondWordPolygon) = TokenWordFinder.FindBestPolygon(word, originalWordsFromSource, useWordIndex, context.SkewAngle).Split(index + 1, word.Length);

                    return ImmutableArray.Create(
                        new LineWord(firstWord, firstWordPolygon, tokenContext, GetLineNumber(firstWord, firstWordPolygon, lineNumber, wordsWithBaseLineNumber)),
                        new LineWord(secondWord, secondWordPolygon, tokenContext, GetLineNumber(secondWord, secondWordPolygon, lineNumber, wordsWithBaseLineNumber)));
                }
            }

            // Use autocorrect for OCR data
            if (context.ProcessingSource == ProcessingSource.OCR)
            {
                // For OCR input, TryFixOcrErrors builds the resulting words, polygons and line
                // numbers itself.
                return WordAutoCorrect.TryFixOcrErrors(word, originalWordsFromSource, tokenContext, context.SkewAngle, useWordIndex, lineNumber, wordsWithBaseLineNumber);
            }
            else
            {
                var poly = TokenWordFinder.FindBestPolygon(word, originalWordsFromSource, useWordIndex, context.SkewAngle);
                return ImmutableArray.Create(new LineWord(word, poly, tokenContext, GetLineNumber(word, poly, lineNumber, wordsWithBaseLineNumber)));
            }
        }

        /// <summary>
        /// With no polygon the result is -1. When base-numbered words exist, the first one with the
        /// same token sequence is used, then the first whose box overlaps the polygon's bounding
        /// box, otherwise -1. With an empty set, the caller's lineNumber is returned.
        /// </summary>
        public static int GetLineNumber(ImmutableArray<Token> tokens, Polygon poly, int lineNumber, HashSet<LineWord> wordsWithBaseLineNumber)
        {
            if (poly is null)
            {
                return -1;
            }

            if (wordsWithBaseLineNumber.Any())
            {
                var block = wordsWithBaseLineNumber.FirstOrDefault(bw => bw.Tokens.SequenceEqual(tokens));
                // FirstOrDefault yields default(LineWord) when nothing matches, and this
                // comparison detects that case.
                if (block.Equals(default(LineWord)))
                {
                    var polyBox = poly.GetBoundingBox();

                    block = wordsWithBaseLineNumber.FirstOrDefault(bw => polyBox.IsOverlapping(bw.Box));
                    if (block.Equals(default(LineWord)))
                    {
                        return -1;
                    }
                }

                return block.VisualLineNumber;
            }

            return lineNumber;
        }

        /// <summary>
        /// The mean box width of all tokens; the caller guarantees a non-empty array.
        /// </summary>
        private static double ComputeAverageTokenWidth(ImmutableArray<RawToken> tokens)
        {
            var sum = 0.0;

            foreach (var rawToken in tokens)
            {
                sum += rawToken.Token.Box.Width;
            }

            return sum / tokens.Length;
        }

        private static ImmutableArray<char> BuildSmallTokensSet(ImmutableArray<RawToken> tokens, double averageWidth)
        {   
            // The set holds characters, not tokens. If any one occurrence is under 40% of the
            // average width, every token with that character is widened later. With an average of
            // 10 the margin is 4, so a '.' of width 2 is included.
            var smallWidthMargin = averageWidth * 0.4;

            var result = ImmutableArray.CreateBuilder<char>();
            foreach (var rawToken in tokens)
            {
                if (rawToken.Token.Box.Width < smallWidthMargin && !result.Contains(rawToken.Token.Char))
                {
                    result.Add(rawToken.Token.Char);
                }
            }

            return result.ToImmutable();
        }

        private static double Distance(Token first, Token second, double averageWidth, ImmutableArray<char> smallTokens)
        {
            // A checkbox character yields double.MaxValue, which meets any break distance whenever
            // the gap test applies.
            if (IsWordBreak(first.Char) || IsWordBreak(second.Char))
            {
                return double.MaxValue;
            }

            var firstBox = MapBox(first, averageWidth, smallTokens);
            var secondBox = MapBox(second, averageWidth, smallTokens);

            // Gaps are floored, as in HorizontalSpacesBetween, so distances and the break
            // threshold are compared on the same scale.
            return Math.Floor(firstBox.HorizontalSpaceBetween(secondBox));
        }

        private static bool IsWordBreak(char character) =>
            character == TemplateConstants.CheckboxChecked || character == TemplateConstants.CheckboxUnchecked;

        private static Box MapBox(Token token, double averageWidth, ImmutableArray<char> smallTokens)
        {
            if (!smallTokens.Contains(token.Char))
            {
                return token.Box;
            }

            // A small token is widened to half the average width, e.g. to 5 when the average is
            // 10; IncreaseWidth leaves boxes that are already wider unchanged.
            return token.Box.IncreaseWidth(averageWidth * 0.5);
        }

        private static Box IncreaseWidth(this Box box, double newWidth)
        {
            if (newWidth <= box.Width)
            {
                return box;
            }

            var delta = newWidth - box.Width;
            // The widening is centred, so a box at left 100 with width 2 widened to 5 starts at
            // 98.5; the left edge is clamped at 0.
            return Box.CreateUnchecked(box.Top, Math.Max(0, box.Left - (delta / 2)), newWidth, box.Height);
        }

        private static double ComputeSpaceBreakDistance(ImmutableArray<RawToken> tokens, double averageWidth, ImmutableArray<char> smallTokens)
        {
            if (tokens.Length == 1) // no need to compute it for one token
            {
                // A single token has no gaps to measure, and BuildWords never compares it with
                // anything.
                return 0;
            }

            // Gaps of 1.9 times the average width or more are left out of the statistics; with an
            // average of 10 that limit is 19.
            var wordMatchMargin = averageWidth * 1.9;
            // ReSharper disable once PossibleNullReferenceException
            var gaps = tokens.HorizontalSpacesBetween(averageWidth, smallTokens);

            var hDistances = new List<double>();
            foreach (var gap in gaps)
            {
                if (gap < wordMatchMargin)
                {
                    hDistances.Add(gap);
                }
            }

            // no token pair near each other, in the same word group
            if (hDistances.Count == 0)
            {
                // When every gap is wide, the margin itself becomes the break distance.
                return wordMatchMargin;
            }

            hDistances.Sort();
            var average = hDistances.Average();
            var dev = hDistances.StdDev();

            // When the spread is at most 0.65 of the mean, the kept gaps are treated as one group
            // and the margin is used instead of a break among them.
            if (PrecisionComparer.LessOrEqual(dev, average * 0.65))
            {
                return wordMatchMargin;
            }

            // This applies only when some wide gaps were excluded. If all kept gaps are 0, the
            // mean is 0/0, which is NaN, so the comparison is false and the code falls through.
            if (gaps.Length > hDistances.Count)
            {
                double nonZeroSum = 0;
                double nonZeroCount = 0;

                foreach (var dist in hDistances)
                {
                    if (dist > 0)
                    {
                        nonZeroSum += dist;
                        nonZeroCount++;
                    }
                }

                // when the non-zero gaps are small compared to the token width, use the word match margin
                if (nonZeroSum / nonZeroCount < averageWidth * 0.2)
                {
                    return wordMatchMargin;
                }
            }

            // The threshold is (average + dev) times 0.7, 0.8 or 0.985, depending on the band the
            // mean gap falls in. For example, average 0.9 and dev 1.0 give 1.33, and an average of
            // exactly 0.5 falls to the last branch.
            var gapThreshold = 0.0;

            //using magic number "0.48" because for text with average like 0.4959 result diff from average of word breaks distance would be 0 
            if ((average >= 0.48 && average < 0.5) || (average > .85 && average < 1.0))
            {
                gapThreshold = (average + dev) * 0.7; //to better detect string like "textNr.10"
            }
            else if ((average > 0.5 && average <= 1.0) || average > 1.9 || (average >= 0.3 && average <= 0.377))
            {
                // Comparing against double.Epsilon amounts to requiring an average of exactly
                // 0.375.
                if (Math.Abs(average - 0.375) < double.Epsilon && dev <= 0.754)
                {
                    gapThreshold = (average + dev) * 0.985; //to better detect string like "Tabelle 1.0"
                }
                else
                {
                    gapThreshold = (average + dev) * 0.8; //to better detect string like "NrTextNrText"
                }
            }
            else
            {
                gapThreshold = (average + dev) * 0.985;
            }

            // Because hDistances is sorted, this picks the smallest kept gap that reaches the
            // threshold: [0, 1, 1, 4] with threshold 2.5 gives 4. If no gap qualifies, the result
            // stays 0.
            var word_break_dist = 0.0;
            foreach (var gap in hDistances)
            {
                if (PrecisionComparer.GreaterOrEqual(gap, gapThreshold))
                {
                    word_break_dist = gap;
                    break;
                }
            }

            return word_break_dist;
        }

        /// <summary>
        /// Computes the horizontal spaces between consecutive tokens,
        /// with small tokens widened to half the average width
        /// </summary>
        private static double[] HorizontalSpacesBetween(this ImmutableArray<RawToken> tokens, double averageWidth, ImmutableArray<char> smallTokens)
        {
            // n tokens give n-1 gaps, each measured between the widened boxes that Distance also
            // uses.
            var result = new double[tokens.Length - 1];
            var lastBox = MapBox(tokens[0].Token, averageWidth, smallTokens);

            for (int i = 1; i < tokens.Length; i++)
            {
                var box = MapBox(tokens[i].Token, averageWidth, smallTokens);

                result[i - 1] = Math.Floor(lastBox.HorizontalSpaceBetween(box));
                lastBox = box;
            }

            return result;
        }
    }
}
