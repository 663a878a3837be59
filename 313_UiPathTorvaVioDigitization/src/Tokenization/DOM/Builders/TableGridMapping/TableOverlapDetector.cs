/*
 * Assigns tokens to table regions: to an area, to horizontal bands between row boundaries, and to
 * cells between column boundaries. Token assignment is a partition. Each method returns what it
 * takes and hands back what it leaves through an out parameter, and GetTokensInRows feeds those
 * leftovers from one band to the next. A token or word straddling a boundary stays on this side
 * only if at least as much of it lies here as reaches into the following band or column. Extra
 * rules cover punctuation, leftover tokens and words spilling over a column's right edge.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;

using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders.TableGridMapping
{
    internal static class TableOverlapDetector
    {
        /// <summary>
        /// Every input token ends up in exactly one of the two outputs, in input order.
        /// </summary>
        public static ImmutableArray<RawToken> GetTokensInArea(Box area, ImmutableArray<RawToken> tokens, double overlapMinimumPercentage, out ImmutableArray<RawToken> remainingTokens)
        {
            var tokensInArea = ImmutableArray.CreateBuilder<RawToken>();
            var remainingTokensBuilder = ImmutableArray.CreateBuilder<RawToken>();
            foreach (var rawToken in tokens)
            {
                if (area.IsOverlapping(rawToken.Token.Box, overlapMinimumPercentage))
                {
                    tokensInArea.Add(rawToken);
                }
                else if (IsPunctuation(rawToken) && rawToken.Token.Box.IsHorizontallyOverlapping(area, double.Epsilon) && rawToken.Token.Box.VerticalSpaceBetween(area) < 1d)
                {
                    // A '.' or ',' that fails the overlap test is still taken when it overlaps the
                    // area horizontally and its vertical space to the area is below 1, so marks
                    // just above or below the area stay with it.
                    tokensInArea.Add(rawToken);
                }
                else
                {
                    remainingTokensBuilder.Add(rawToken);
                }
            }

            remainingTokens = remainingTokensBuilder.ToImmutable();
            return tokensInArea.ToImmutable();
        }

        private static bool IsPunctuation(RawToken token)
        {
            return token.Token.Char == '.' || token.Token.Char == ',';
        }

        public static ImmutableArray<ImmutableArray<RawToken>> GetTokensInRows(ImmutableArray<int> rows, ImmutableArray<RawToken> tokens)
        {
            // n boundaries in rows describe n - 1 bands; band i runs from rows[i] to rows[i + 1].
            var result = Enumerable.Range(0, rows.Length - 1)
                .Select(i => ImmutableArray.CreateBuilder<RawToken>())
                .ToImmutableArray();
            var remainingTokens = tokens;
            for (int i = 0; i < rows.Length - 1; i++)
            {
                var top = rows[i];
                var bottom = rows[i + 1];
                var lookAhead = i < rows.Length - 2 ? new int?(rows[i + 2]) : null;
                // remainingTokens is reassigned on each pass, so a token goes to the first band
                // that accepts it and later bands see only the rest.
                var tokensInRow = GetTokensInRow(top, bottom, lookAhead, remainingTokens, out remainingTokens);
                result[i].AddRange(tokensInRow);
            }

            if (!remainingTokens.IsEmpty)
            {
                // Tokens that no band accepted go to the band whose center is vertically nearest
                // the token's center.
                var rowCenters = GetRowCenters(rows);
                foreach (var rawToken in remainingTokens)
                {
                    double minDistance = double.MaxValue;
                    int closestRow = int.MaxValue;
                    for (int i = 0; i < rowCenters.Length; i++)
                    {
                        var distance = Math.Abs(rawToken.Token.Box.VerticalCenter - rowCenters[i]);
                        // The strict comparison keeps the earlier band when two centers are
                        // equally near.
                        if (distance < minDistance)
                        {
                            minDistance = distance;
                            closestRow = i;
                        }
                    }

                    result[closestRow].Add(rawToken);
                }
            }

            return ImmutableArray.CreateRange(result, b => b.ToImmutable());
        }

        private static ImmutableArray<double> GetRowCenters(ImmutableArray<int> rows)
        {
            var centers = ImmutableArray.CreateBuilder<double>(rows.Length - 1);
            for (int i = 0; i < rows.Length - 1; i++)
            {
                // Midpoint in floating point: boundaries 100 and 131 give 115.5.
                centers.Add(rows[i] + (rows[i + 1] - rows[i]) / 2f);
            }

            return centers.MoveToImmutable();
        }

        private static ImmutableArray<RawToken> GetTokensInRow(int rowTop, int rowBottom, int? lookAhead, ImmutableArray<RawToken> tokens, out ImmutableArray<RawToken> remainingTokens)
        {
            var tokensInRow = ImmutableArray.CreateBuilder<RawToken>();
            var remainingTokensBuilder = ImmutableArray.CreateBuilder<RawToken>();
            foreach (var rawToken in tokens)
            {
                if (IsOverlappingWithRow(rowTop, rowBottom, lookAhead, rawToken.Token.Box))
                {
                    tokensInRow.Add(rawToken);
                }
                else
                {
                    remainingTokensBuilder.Add(rawToken);
                }
            }

            remainingTokens = remainingTokensBuilder.ToImmutable();
            return tokensInRow.ToImmutable();
        }

        private static bool IsOverlappingWithRow(int rowTop, int rowBottom, int? lookAhead, Box tokenBox)
        {
            // Vertical overlap between band and token, clamped to 0; a token that only touches the
            // band gets 0 and is rejected.
            var overlap = Math.Max(0, Math.Min(rowBottom, tokenBox.Bottom) - Math.Max(rowTop, tokenBox.Top));
            if (Math.Abs(overlap) < double.Epsilon)
            {
                return false;
            }

            if (lookAhead.HasValue)
            {
                // When a next band exists, the token stays here only if its overlap is at least as
                // large as how far it reaches into the next band, capped at lookAhead. For band
                // 100-120 with next boundary 140, a token at 105-125 has overlap 15 against 5 and
                // stays, while one at 115-135 has 5 against 15 and is left for the next band.
                var rowTokenIntersection = Math.Min(tokenBox.Bottom, lookAhead.Value) - rowBottom;
                return PrecisionComparer.GreaterOrEqual(overlap, rowTokenIntersection);
            }

            return true;
        }

        /// <returns>
        /// The words that are intersecting <paramref name="columnLeft"/> and <paramref name="columnRight"/>  
        /// </returns>    
        public static ImmutableArray<WordWithLine> FindWordsInCell(ImmutableArray<WordWithLine> wordsInRow, int columnLeft, int columnRight, int? lookAhead, out bool isMultiColumn)
        {
            var result = ImmutableArray.CreateBuilder<WordWithLine>();
            // Becomes true if any collected word has a large share of its width past columnRight.
            isMultiColumn = false;
            foreach (var word in wordsInRow)
            {
                if (IsOverlappingWithColumn(columnLeft, columnRight, word.Word.Box, lookAhead))
                {
                    result.Add(word);
                    if (!isMultiColumn && OverlapsNextColumnSignificantly(columnRight, word.Word.Box))
                    {
                        isMultiColumn = true;
                    }
                }
                else if (IsOnRightBoundary(columnRight, word.Word.Box))
                {
                    // A word rejected by the column test is still taken when enough of it lies
                    // left of the column's right edge.
                    result.Add(word);
                    if (!isMultiColumn && OverlapsNextColumnSignificantly(columnRight, word.Word.Box))
                    {
                        isMultiColumn = true;
                    }
                }
            }

            return result.ToImmutable();
        }

        private static bool OverlapsNextColumnSignificantly(int columnRight, Box wordBox)
        {
            // This is the share of the word's width lying left of columnRight; below 0.78 means
            // more than 22% of the word extends past the column.
            return (columnRight - wordBox.Left) / wordBox.Width < 0.78f;
        }

        private static bool IsOverlappingWithColumn(int columnLeft, int columnRight, Box wordBox, int? lookAhead)
        {
            var overlap = Math.Max(0, Math.Min(columnRight, wordBox.Right) - Math.Max(columnLeft, wordBox.Left));
            // No horizontal overlap rejects the word, except when its left edge sits exactly on
            // columnRight; that case falls through to the later checks.
            if (Math.Abs(overlap) < double.Epsilon && Math.Abs(columnRight - wordBox.Left) > double.Epsilon)
            {
                return false;
            }

            // A word whose overlap divided by the column width exceeds 0.9 is accepted without the
            // look-ahead test.
            if (overlap / (columnRight - columnLeft) > 0.9f)
            {
                return true;
            }

            if (lookAhead.HasValue)
            {
                // Same rule as for rows: the part inside this column must be at least the part
                // reaching into the next column, up to lookAhead.
                var wordTokenIntersection = Math.Min(wordBox.Right, lookAhead.Value) - columnRight;
                return PrecisionComparer.GreaterOrEqual(overlap, wordTokenIntersection);
            }

            return true;
        }

        private static bool IsOnRightBoundary(int columnRight, Box wordBox)
        {
            // Only words extending past the right edge qualify.
            if (wordBox.Right <= columnRight)
            {
                return false;
            }

            var left = columnRight - wordBox.Left;
            // left is the word's width inside the column; if less than 1 unit sticks out past the
            // edge, the word is not treated as crossing it.
            if (wordBox.Width - left < 1)
            {
                return false;
            }

            var percentOverlapping = left / wordBox.Width;
            // Accept when at least 22.5% of the word's width lies inside the column.
            return percentOverlapping >= 0.225f;
        }
    }

    /// <summary>
    /// Used to track the line index of a word
    /// </summary>
    [DebuggerDisplay("{Word.Text}")]
    internal struct WordWithLine
    {
        public readonly LineWord Word;
        /// <summary>
        /// FindWordsInCell reads only Word.Box; the line index travels with the word unchanged.
        /// </summary>
        public readonly int LineIndex;

        public WordWithLine(LineWord word, int lineIndex)
        {
            this.Word = word;
            this.LineIndex = lineIndex;
        }
    }
}
