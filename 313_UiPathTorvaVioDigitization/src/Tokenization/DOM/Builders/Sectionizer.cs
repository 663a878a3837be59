/*
 * Splits a page's tokens into spatially separated groups. It marks token centres on a coarse grid
 * and recursively cuts the grid along empty bands. Canvas builds the grid over the tokens'
 * bounding box, with each cell by default twice the rounded-up mean token height and width, and
 * answers queries about empty bands, set cells and page boxes. CanvasRange is the immutable
 * inclusive rectangle of cells that those queries take and return, with -1 bounds marking
 * emptiness. CanvasPage.CreateTokenGroups drives the process: BreakCanvas splits the trimmed token
 * range into leaf ranges, each leaf becomes a page box, and each token joins the box holding its
 * centre; a final count check throws if any token is lost.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using System.Text;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders
{
    /// <summary>
    /// Occupancy grid of token centres: a cell's bit is set when at least one token's centre falls
    /// in it. Rows step down from the tokens' top edge and columns step right from their left edge.
    /// </summary>
    internal sealed class Canvas
    {
        private readonly Box _offset;
        /// <summary>
        /// Holds the column width in page units, because Create passes the steps in swapped order;
        /// GetRangeBox uses it for X positions and widths.
        /// </summary>
        private readonly double _verticalStepWidth;
        /// <summary>
        /// Holds the row height in page units; GetRangeBox uses it for Y positions and heights.
        /// </summary>
        private readonly double _horizontalStepHeight;

        public BitArray[] BinarySurface { get; }
        /// <summary>
        /// Smallest range covering every set cell, i.e. the grid trimmed of empty border rows and
        /// columns; BreakCanvas starts from it.
        /// </summary>
        public CanvasRange TokenRange { get; }

        private Canvas(BitArray[] canvas, CanvasRange range, Box offset, double verticalStepWidth, double horizontalStepHeight)
        {
            BinarySurface = canvas;
            _offset = offset;
            _verticalStepWidth = verticalStepWidth;
            _horizontalStepHeight = horizontalStepHeight;
            TokenRange = HitRange(range);
        }

        /// <summary>
        /// Example: mean height 10.3 and mean width 6.2 give a row height of ceil(10.3)*2 = 22 and
        /// a column width of ceil(6.2)*2 = 14. A 280 by 110 bounding box then yields ceil(280/14) =
        /// 20 columns and ceil(110/22) = 5 rows. The means divide by tokens.Length, so the caller
        /// must pass tokens.
        /// </summary>
        public static Canvas Create(ImmutableArray<RawToken> tokens, double stepMultiplier = 2)
        {
            double top = double.MaxValue;
            double left = double.MaxValue;
            double right = double.MinValue;
            double bottom = double.MinValue;

            double heightSum = 0;
            double widthSum = 0;

            foreach (var rawToken in tokens)
            {
                Box box = rawToken.Token.Box;

                heightSum += box.Height;
                widthSum += box.Width;

                top = Math.Min(top, box.Top);
                left = Math.Min(left, box.Left);
                right = Math.Max(right, box.Right);
                bottom = Math.Max(bottom, box.Bottom);
            }

            // The mean height, rounded up and multiplied, becomes the row height despite the
            // variable name; the next line turns the mean width into the column width the same
            // way.
            double verticalStepWidth = Math.Ceiling(heightSum / tokens.Length) * stepMultiplier;
            double horizontalStepHeight = Math.Ceiling(widthSum / tokens.Length) * stepMultiplier;

            Box offset = Box.CreateUnchecked(top, left, right - left, bottom - top);

            int width = Convert.ToInt32(Math.Ceiling(offset.Width / horizontalStepHeight));
            int height = Convert.ToInt32(Math.Ceiling(offset.Height / verticalStepWidth));
            
            var range = CanvasRange.ForDimensions(width, height);
            // The two steps are passed in swapped order, so in CreateCanvas and in the instance
            // the parameter named verticalStepWidth receives the column width and
            // horizontalStepHeight receives the row height; every later use matches that.
            return new Canvas(CreateCanvas(tokens, range, offset, horizontalStepHeight, verticalStepWidth), range, offset, horizontalStepHeight, verticalStepWidth);
        }

        /// <summary>
        /// Several tokens in one cell set the same bit, so the grid records occupancy, not counts.
        /// </summary>
        private static BitArray[] CreateCanvas(ImmutableArray<RawToken> tokens, CanvasRange range, Box offset, double verticalStepWidth, double horizontalStepHeight)
        {
            var canvas = new BitArray[range.Rows];
            for (int r = range.FirstRow; r <= range.LastRow; r++)
            {
                canvas[r] = new BitArray(range.Cols);
            }

            foreach (var rawToken in tokens)
            {
                // Example: a centre 50 units below the top with a row height of 22 lands in row
                // floor(50/22) = 2.
                int row = Convert.ToInt32(Math.Floor((rawToken.Token.Box.VerticalCenter - offset.Top) / horizontalStepHeight));
                int col = Convert.ToInt32(Math.Floor((rawToken.Token.Box.HorizontalCenter - offset.Left) / verticalStepWidth));
                canvas[row][col] = true;
            }

            return canvas;
        }

        /// <summary>
        /// Finds the tallest run of empty cells in any single column of innerRange, widened
        /// rightwards over consecutive columns whose run spans exactly the same rows. Example: if
        /// columns 3 and 4 are both empty from row 0 to row 4 and nothing is taller, the result is
        /// rows 0-4, cols 3-4. A later run of equal height in a non-adjacent column does not
        /// replace the earlier one. Returns Empty when every cell is set.
        /// </summary>
        public CanvasRange DetectLongestVerticalSpace(CanvasRange innerRange)
        {
            var result = CanvasRange.Empty;
            for (int col = innerRange.FirstCol; col <= innerRange.LastCol; col++)
            {
                var start = innerRange.FirstRow;
                for (int row = innerRange.FirstRow; row <= innerRange.LastRow; row++)
                {
                    // A run ends either at a set cell, which it excludes, or at the last row,
                    // which it includes when that cell is empty; two set cells in a row give a
                    // zero-length run that never wins.
                    if (BinarySurface[row][col] || row == innerRange.LastRow)
                    {
                        int last = BinarySurface[row][col] ? row - 1 : row;
                        var newRows = last - start + 1;
                        // Same row span in the very next column: widen the current best instead of
                        // replacing it.
                        if (!result.IsEmpty && newRows == result.Rows && start == result.FirstRow && last == result.LastRow &&
                            col == result.LastCol + 1)
                        {
                            result = result.ExpandToCol(col);
                        }
                        else if (newRows > result.Rows)
                        {
                            result = new CanvasRange(start, last, col, col);
                        }

                        start = row + 1;
                    }
                }
            }

            // Invariant: the chosen strip must contain no set cell.
            if (!HitRange(result).IsEmpty)
            {
                throw new InvalidOperationException("Expected hit innerRange of result to be empty");
            }

            return result;
        }
        
        /// <summary>
        /// Returns the thickest band of consecutive rows that are empty across all of innerRange's
        /// columns. Example: a set cell in row 0, rows 1-4 empty and a set cell in row 5 give rows
        /// 1-4. A band is recorded only when a non-empty row closes it, and the first of equally
        /// thick bands wins. With no band, bestStart stays -1 and the result has zero Rows, which
        /// callers test before anything else.
        /// </summary>
        public CanvasRange DetectThickestHorizontalSpace(CanvasRange innerRange)
        {
            int bestStart = -1;
            int bestHeight = 0;

            int start = bestStart;
            int height = bestHeight;

            for (int row = innerRange.FirstRow; row <= innerRange.LastRow; row++)
            {
                if (!IsEmptyRowSegment(innerRange.FirstCol, innerRange.Cols, row))
                {
                    if (height > bestHeight)
                    {
                        bestHeight = height;
                        bestStart = start;
                    }

                    start = row + 1;
                    height = 0;
                }
                else
                {
                    height++;
                }
            }

            // Math.Max keeps lastRow from falling below firstRow when bestHeight is 0.
            var result = new CanvasRange(bestStart, Math.Max(bestStart, bestStart + bestHeight - 1), innerRange.FirstCol, innerRange.LastCol);
            if (!HitRange(result).IsEmpty)
            {
                throw new InvalidOperationException("Expected hit innerRange of result to be empty");
            }

            return result;

        }

        private bool IsEmptyRowSegment(int start, int columns, int row)
        {
            for (int col = start; col < start + columns; col++)
            {
                if (BinarySurface[row][col])
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Bounding range of the set cells inside innerRange, grown from Empty one hit at a time;
        /// it is Empty when none are set. BreakCanvas uses it to trim every sub-range to its
        /// content.
        /// </summary>
        public CanvasRange HitRange(CanvasRange innerRange)
        {
            if (innerRange.IsEmpty)
            {
                return innerRange;
            }

            CanvasRange result = CanvasRange.Empty;
            for (int row = innerRange.FirstRow; row <= innerRange.LastRow; row++)
            {
                for (int col = innerRange.FirstCol; col <= innerRange.LastCol; col++)
                {
                    if (BinarySurface[row][col])
                    {
                        result = result.ExpandTo(row, col);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Counts occupied grid cells, not tokens.
        /// </summary>
        public int HitCount(CanvasRange innerRange)
        {
            if (innerRange.IsEmpty)
            {
                return 0;
            }

            int count = 0;
            for (int row = innerRange.FirstRow; row <= innerRange.LastRow; row++)
            {
                for (int col = innerRange.FirstCol; col <= innerRange.LastCol; col++)
                {
                    if (BinarySurface[row][col])
                    {
                        count++;
                    }
                }
            }

            return count;
        }

        /// <summary>
        /// Text picture of the grid for inspection, one line per grid row. With a single range that
        /// holds no set cell, its cells print as '='. Otherwise a set cell inside a range prints as
        /// a letter from 'a' for the first listed range containing it, and empty cells print as
        /// '-'. Set cells outside every range print as '+'.
        /// </summary>
        public string Render(params CanvasRange[] ranges)
        {
            StringBuilder result = new StringBuilder();
            bool justShowTheRange = ranges.Length == 1 && HitRange(ranges[0]).IsEmpty;
            for (int row = 0; row < BinarySurface.Length; row++)
            {
                for (int col = 0; col < BinarySurface[row].Length; col++)
                {
                    int id = Array.FindIndex(ranges, r => r.IsInRange(row, col));
                    if (id >= 0)
                    {
                        if (justShowTheRange)
                        {
                            result.Append(BinarySurface[row][col] ? '#' : '=');
                        }
                        else
                        {
                            result.Append(BinarySurface[row][col] ? (char)(97 + id) : '-');
                        }
                    }
                    else
                    {
                        result.Append(BinarySurface[row][col] ? "+" : "-");
                    }
                }

                result.AppendLine();
            }

            return result.ToString();
        }

        /// <summary>
        /// Converts a non-empty cell range back into a page box. The top and left edges are
        /// floored, and the fraction removed is added back to the height and width, so the far
        /// edges stay where the cells end. Example: a box top of 100.4, FirstRow 2 and a row height
        /// of 22 give startY 144.4, top 144 and a height of Rows * 22 + 0.4.
        /// </summary>
        public Box GetRangeBox(CanvasRange subRange)
        {
            double startY = _offset.Top + subRange.FirstRow * _horizontalStepHeight;
            double top = Math.Floor(startY);
            double additionalSpanHorizontalY = startY - top;

            double startX = _offset.Left + subRange.FirstCol * _verticalStepWidth;
            double left = Math.Floor(startX);
            double additionalSpanHorizontalX = startX - left;

            return Box.CreateUnchecked(top, left, subRange.Cols * _verticalStepWidth + additionalSpanHorizontalX, subRange.Rows * _horizontalStepHeight + additionalSpanHorizontalY);
        }
    }

    /// <summary>
    /// Turns the recursive canvas split into token lists, one list per leaf range that received
    /// tokens.
    /// </summary>
    internal sealed class CanvasPage
    {
        private sealed class TokenGroup
        {
            private readonly Box _groupBox;

            public int Length => _tokens.Count;

            private readonly ImmutableArray<RawToken>.Builder _tokens = ImmutableArray.CreateBuilder<RawToken>();

            public TokenGroup(Box groupBox)
            {
                _groupBox = groupBox;
            }

            /// <summary>
            /// Returns true and keeps the token when its centre lies in the group's box.
            /// </summary>
            public bool TryAdd(RawToken token)
            {
                if (_groupBox.Contains(token.Token.Box.VerticalCenter, token.Token.Box.HorizontalCenter))
                {
                    _tokens.Add(token);
                    return true;
                }

                return false;
            }

            public ImmutableArray<RawToken> CreateTokensArray()
            {
                return _tokens.ToImmutable();
            }
        }

        private readonly Canvas _canvas;
        private readonly ImmutableArray<RawToken> _tokens;

        private CanvasPage(ImmutableArray<RawToken> tokens)
        {
            _tokens = tokens;
            _canvas = Canvas.Create(tokens);
        }

        /// <summary>
        /// Returns no groups for a default or empty array, which keeps Canvas.Create from averaging
        /// over zero tokens. Otherwise each inner array is one spatial group, in the order
        /// BreakCanvas lists its ranges.
        /// </summary>
        public static ImmutableArray<ImmutableArray<RawToken>> CreateTokenGroups(ImmutableArray<RawToken> tokens)
        {
            return tokens.IsDefaultOrEmpty
                ? ImmutableArray<ImmutableArray<RawToken>>.Empty
                : new CanvasPage(tokens).BuildTokenGroups();
        }

        /// <summary>
        /// Drops groups left empty, either because no token centre reached the box or because a
        /// later group claimed those tokens. The builder is sized to the non-empty count because
        /// MoveToImmutable requires an exact fill.
        /// </summary>
        private ImmutableArray<ImmutableArray<RawToken>> BuildTokenGroups()
        {
            ImmutableArray<CanvasRange> rangeSet = BreakCanvas(_canvas.TokenRange);
            ImmutableArray<TokenGroup> groups = AssignTokensToGroups(rangeSet);

            ImmutableArray<ImmutableArray<RawToken>>.Builder result = ImmutableArray.CreateBuilder<ImmutableArray<RawToken>>(groups.Count(g => g.Length > 0));

            int tokenCount = 0;
            foreach (TokenGroup group in groups)
            {
                ImmutableArray<RawToken> tokens = group.CreateTokensArray();
                if (tokens.Length > 0)
                {
                    result.Add(tokens);
                    tokenCount += tokens.Length;
                }
            }

            // Each token lands in exactly one group, so the group sizes must add up to the input
            // length.
            if (tokenCount != _tokens.Length)
            {
                throw new InvalidOperationException("Result must include all original tokens");
            }

            return result.MoveToImmutable();
        }

        /// <summary>
        /// Creates one group per range, in the same order. Each token is offered to the groups from
        /// last to first and kept by the first that accepts it. Where neighbouring boxes overlap
        /// through GetRangeBox's rounding, the later range wins. A token that fits no box throws.
        /// </summary>
        private ImmutableArray<TokenGroup> AssignTokensToGroups(ImmutableArray<CanvasRange> ranges)
        {
            ImmutableArray<TokenGroup> groups = ImmutableArray.CreateRange(ranges, (r, c) => new TokenGroup(c.GetRangeBox(r)), _canvas);
            foreach (var rawToken in _tokens)
            {
                bool isAdded = false;
                for (int i = groups.Length - 1; i >= 0 && !isAdded; i--)
                {
                    isAdded |= groups[i].TryAdd(rawToken);
                }

                if (!isAdded)
                {
                    throw new InvalidOperationException("Every token must have a range");
                }
            }

            return groups;
        }

        /// <summary>
        /// Recursively splits a hit-trimmed range into leaf ranges and throws on an empty one. The
        /// tests run in this order: a single row is a leaf; then a horizontal gap at least 4 rows
        /// thick; then a vertical gap that is tall enough and has substantial content on both
        /// sides; then any horizontal gap. With none of these, the range stays whole. Each piece is
        /// trimmed with HitRange before recursing, so every call has set cells on its edges.
        /// </summary>
        private ImmutableArray<CanvasRange> BreakCanvas(CanvasRange range)
        {
            if (range.IsEmpty)
            {
                throw new InvalidOperationException("Range must not be empty");
            }

            if (range.Rows == 1)
            {
                return ImmutableArray.Create(range);
            }

            var horizontalBreakRange = _canvas.DetectThickestHorizontalSpace(range);

            if (horizontalBreakRange.Rows >= 4)
            {
                return ApplyHorizontalBreak(range, horizontalBreakRange);
            }

            var verticalBreakRange = _canvas.DetectLongestVerticalSpace(range);

            // The vertical gap qualifies when rows plus columns reach 14 for a gap 1-2 columns
            // wide, or 10 when it is wider. Example: a 1-column gap 13 rows tall scores 14; a
            // 3-column gap 7 rows tall scores 10; both qualify. An Empty gap scores 0.
            if ((verticalBreakRange.Cols <= 2 && !(verticalBreakRange.Rows + verticalBreakRange.Cols < 14)) ||
                (verticalBreakRange.Cols > 2 && !(verticalBreakRange.Rows + verticalBreakRange.Cols < 10)))
            {
                // Left and right cover only the gap's rows, while above and below span the full
                // width of range, so only the content beside the gap is split apart.
                var left = _canvas.HitRange(range.LeftOf(verticalBreakRange));
                var right = _canvas.HitRange(range.RightOf(verticalBreakRange));

                var above = _canvas.HitRange(range.Above(verticalBreakRange));
                var below = _canvas.HitRange(range.Below(verticalBreakRange));


                // Each side needs at least 5 occupied cells. A gap wider than one column also
                // needs each side more than 2 columns wide and at least 4 rows between the two
                // sides; a one-column gap needs each side more than 2 rows tall.
                if (_canvas.HitCount(left) >= 5 && _canvas.HitCount(right) >= 5
                    &&((verticalBreakRange.Cols > 1 && left.Rows >= 1 && right.Rows >= 1 && left.Rows + right.Rows >= 4 && right.Cols > 2 && left.Cols > 2)
                    || (verticalBreakRange.Cols == 1 && left.Rows > 2 && right.Rows > 2)))
                {
                     var aboveTokens = ImmutableArray<CanvasRange>.Empty;

                    if (!above.IsEmpty)
                    {
                        aboveTokens = BreakCanvas(above);
                    }

                    var leftTokens = ImmutableArray<CanvasRange>.Empty;

                    if (!left.IsEmpty)
                    {
                        leftTokens = BreakCanvas(left);
                    }

                    var rightTokens = ImmutableArray<CanvasRange>.Empty;

                    if (!right.IsEmpty)
                    {
                        rightTokens = BreakCanvas(right);
                    }

                    var belowTokens = ImmutableArray<CanvasRange>.Empty;

                    if (!below.IsEmpty)
                    {
                        belowTokens = BreakCanvas(below);
                    }

                    // Parts are listed above, left, right, below; AssignTokensToGroups favours
                    // later ranges on overlap, so this order matters there.
                    var builder = ImmutableArray.CreateBuilder<CanvasRange>(aboveTokens.Length + leftTokens.Length + rightTokens.Length + belowTokens.Length);

                    builder.AddRange(aboveTokens);
                    builder.AddRange(leftTokens);
                    builder.AddRange(rightTokens);
                    builder.AddRange(belowTokens);

                    return builder.MoveToImmutable();
                }
            }

            // Falls back to the thickest horizontal gap even when it is thinner than 4 rows.
            if (horizontalBreakRange.Rows >= 1)
            {
                return ApplyHorizontalBreak(range, horizontalBreakRange);
            }

            return ImmutableArray.Create(range);
        }

        /// <summary>
        /// Splits range into the parts above and below the band, trims each to its set cells and
        /// breaks each one again, listing the upper part first. An empty side is skipped, because
        /// BreakCanvas throws on empty ranges.
        /// </summary>
        private ImmutableArray<CanvasRange> ApplyHorizontalBreak(CanvasRange range, CanvasRange horizontalBreak)
        {
            var above = _canvas.HitRange(range.Above(horizontalBreak));
            var below = _canvas.HitRange(range.Below(horizontalBreak));

            var aboveTokens = ImmutableArray<CanvasRange>.Empty;

            if (!above.IsEmpty)
            {
                aboveTokens = BreakCanvas(above);
            }

            var belowTokens = ImmutableArray<CanvasRange>.Empty;

            if (!below.IsEmpty)
            {
                belowTokens = BreakCanvas(below);
            }

            var builder = ImmutableArray.CreateBuilder<CanvasRange>(aboveTokens.Length + belowTokens.Length);
            builder.AddRange(aboveTokens);
            builder.AddRange(belowTokens);
            return builder.MoveToImmutable();
        }
    }

    /// <summary>
    /// Immutable inclusive rectangle of grid cells. Reading a negative bound, as on Empty, throws,
    /// so check Rows, Cols or IsEmpty first.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("({_firstRow}, {_lastRow}, {_firstCol}, {_lastCol})")]
    internal readonly struct CanvasRange
    {
        internal static readonly CanvasRange Empty = new CanvasRange(-1, -1, -1, -1);

        public CanvasRange(int firstRow, int lastRow, int firstCol, int lastCol)
        {
            _firstRow = firstRow;
            _lastRow = lastRow;
            _firstCol = firstCol;
            _lastCol = lastCol;
        }

        private readonly int _firstRow;
        private readonly int _lastRow;
        private readonly int _firstCol;
        private readonly int _lastCol;

        public int FirstRow => IfPositive(_firstRow);

        public int LastRow => IfPositive(_lastRow);

        public int FirstCol => IfPositive(_firstCol);

        public int LastCol => IfPositive(_lastCol);

        /// <summary>
        /// Counts 0 columns when either bound is negative or the bounds are reversed; RealRows does
        /// the same for rows.
        /// </summary>
        private int RealCols => _firstCol < 0 || _lastCol < 0 ? 0 : Math.Max(0, _lastCol - _firstCol + 1);
        private int RealRows => _firstRow <0 ||  _lastRow < 0 ? 0 : Math.Max(0, _lastRow - _firstRow + 1);

        /// <summary>
        /// A range with no rows also reports no columns, and vice versa.
        /// </summary>
        public int Cols => RealRows == 0 ? 0 : RealCols;
        public int Rows => RealCols == 0 ? 0 : RealRows;

        public bool IsEmpty => RealCols == 0 || RealRows == 0;

        public static CanvasRange ForDimensions(int width, int height) => new CanvasRange(0, height - 1, 0, width - 1);

        /// <summary>
        /// Grows the range to include the cell; any bound still negative takes the cell's value, so
        /// Empty expanded at (2, 5) becomes the single cell (2, 2, 5, 5).
        /// </summary>
        public CanvasRange ExpandTo(int row, int col)
        {
            return new CanvasRange(
                _firstRow >= 0 ? Math.Min(row, _firstRow) : row, 
                _lastRow >= 0 ? Math.Max(row, _lastRow) : row, 
                _firstCol >= 0 ? Math.Min(col, _firstCol) : col, 
                _lastCol >= 0 ? Math.Max(col, _lastCol) : col);
        }

        public CanvasRange ExpandToCol(int col)
        {
            if (IsEmpty)
            {
                throw new InvalidOperationException("Range must not be empty");
            }

            return new CanvasRange(_firstRow, _lastRow, _firstCol, col);
        }

        /// <summary>
        /// Carves part of this range around an inner range, which must lie inside it and be
        /// non-empty. Above and Below span this range's full width; LeftOf and RightOf span only
        /// the inner rows. Example: this rows 0-9, cols 0-19 with inner rows 2-8, cols 5-6 gives
        /// Above rows 0-1, Below row 9, LeftOf cols 0-4 and RightOf cols 7-19. A part with no cells
        /// comes back as Empty.
        /// </summary>
        public CanvasRange Above(CanvasRange range)
        {
            if (!IsInside(range))
            {
                throw new InvalidOperationException("Range must be inside");
            }
            return IfNotEmpty(new CanvasRange(FirstRow, range.FirstRow - 1, FirstCol, LastCol));
        }

        public CanvasRange Below(CanvasRange range)
        {
            if (!IsInside(range))
            {
                throw new InvalidOperationException("Range must be inside");
            }
            return IfNotEmpty(new CanvasRange(range.LastRow + 1, LastRow, FirstCol, LastCol));
        }

        public CanvasRange LeftOf(CanvasRange range)
        {
            if (!IsInside(range))
            {
                throw new InvalidOperationException("Range must be inside");
            }

            return IfNotEmpty(new CanvasRange(range.FirstRow, range.LastRow, FirstCol, range.FirstCol - 1));
        }

        public CanvasRange RightOf(CanvasRange range)
        {
            if (!IsInside(range))
            {
                throw new InvalidOperationException("Range must be inside");
            }

            return IfNotEmpty(new CanvasRange(range.FirstRow, range.LastRow, range.LastCol + 1, LastCol));
        }

        /// <summary>
        /// An empty range contains nothing, and this check never throws.
        /// </summary>
        public bool IsInRange(int row, int col)
        {
            if (IsEmpty)
            {
                return false;
            }

            return row >= FirstRow && row <= LastRow && col >= FirstCol && col <= LastCol;
        }

        private bool IsInside(CanvasRange range)
        {
            if (IsEmpty)
            {
                throw new InvalidOperationException("Current Range must not be empty");
            }

            return range.FirstRow >= FirstRow && range.LastRow <= LastRow && range.FirstCol >= FirstCol && range.LastCol <= LastCol;
        }

        private static int IfPositive(int value)
        {
            if (value < 0)
            {
                throw new InvalidOperationException("CanvasRange is empty");
            }

            return value;
        }

        /// <summary>
        /// Normalises any zero-size result, such as one whose last row is above its first, to the
        /// shared Empty value.
        /// </summary>
        private static CanvasRange IfNotEmpty(CanvasRange range)
        {
            return range.IsEmpty ? Empty : range;
        }
    }
}
