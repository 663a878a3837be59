/*
 * Computes the bounding box that encloses a set of boxes. The public overloads flatten tokens, raw
 * tokens, words, lines, word groups, table cells or rows into a plain Box array and pass it to
 * UnionInt. UnionInt drops boxes whose height is 0 or less, then takes the smallest Top and Left
 * and the largest Right and Bottom. MakeBox turns that extent into a Box, or into Box.None when
 * the width or height is zero or infinite.
 */
using System.Collections.Immutable;
using System.Linq;
using System.Runtime.CompilerServices;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Digitization.Tokenization.Data;
using UiPath.TorvaVio.Digitization.Tokenization.DOM;
using static UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders.TableDetection.TokenTable;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;
using Cell = UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders.TableDetection.TokenTable.Cell;

namespace UiPath.TorvaVio.Digitization.Tokenization
{
    internal static class FastBoxUnion
    {
        public static Box Union(ImmutableArray<Token> tokens)
        {
            return UnionInt(tokens.Select(t => t.Box).ToArray());
        }

        public static Box Union(ImmutableArray<RawToken> tokens)
        {
            var arr = tokens.Select(t => t.Token.Box).ToArray();

            return UnionInt(arr);
        }

        public static Box Union(ImmutableArray<LineWord> words)
        {
            // Words are flattened to their tokens, so the result covers the tokens' boxes rather
            // than any box the word may have of its own.
            return UnionInt(words.SelectMany(t => t.Tokens).Select(t => t.Box).ToArray());
        }

        public static Box Union(ImmutableArray<Line>.Builder lines)
        {
            // Works on a builder that is still being filled, so the union reflects whatever lines
            // it holds at the moment of the call, flattened down to token boxes.
            return UnionInt(lines.SelectMany(t => t.Words).SelectMany(t => t.Tokens).Select(t => t.Box).ToArray());
        }

        public static Box Union(ImmutableArray<Line> lines)
        {
            return UnionInt(lines.SelectMany(l => l.Words).SelectMany(w => w.Tokens).Select(t => t.Box).ToArray());
        }

        public static Box Union(ImmutableArray<TokenWordGroup> wordGroups)
        {
            return UnionInt(wordGroups
                .SelectMany(wg => wg.Words)
                .SelectMany(w => w.Tokens)
                .Select(t => t.Box).ToArray());
        }

        internal static Box Union(ImmutableArray<Cell> cells)
        {
            // Cells and rows contribute their own boxes directly, not the boxes of their contents.
            return UnionInt(cells.Select(c => c.Box).ToArray());
        }

        internal static Box Union(ImmutableArray<Row> rows)
        {
            return UnionInt(rows.Select(r => r.Box).ToArray());
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static Box MakeBox(double top, double left, double width, double height)
        {
            // double.Epsilon is the smallest positive double, so an absolute value below it only
            // matches exactly zero; zero or infinite extents both yield Box.None.
            if (!(double.IsInfinity(height) ||
                  double.IsInfinity(width) ||
                  System.Math.Abs(height) < double.Epsilon ||
                  System.Math.Abs(width) < double.Epsilon))
            {
                return Box.CreateUnchecked(top, left, width, height);
            }

            return Box.None;
        }

        private static Box UnionInt(Box[] boxes)
        {
            // These seeds are the identity values for min and max, so they survive only when no
            // box passes the height filter.
            var maxLeft   = double.MaxValue;
            var maxTop    = double.MaxValue;
            var minRight  = double.MinValue;
            var minBottom = double.MinValue;

            // shadow array; all boxes of height 0 or less don't contribute to the union
            boxes = boxes.Where(b => b.Height > 0).ToArray();
            // With no boxes left, width is double.MinValue minus double.MaxValue, which overflows
            // to negative infinity, so MakeBox returns Box.None.
            if (boxes.Any())
            {
                maxTop    = System.Math.Min(double.MaxValue, boxes.Min(b => b.Top));
                maxLeft   = System.Math.Min(double.MaxValue, boxes.Min(b => b.Left));
                minRight  = System.Math.Max(double.MinValue, boxes.Max(b => b.Right));
                minBottom = System.Math.Max(double.MinValue, boxes.Max(b => b.Bottom));
            }

            // Example: boxes with Left 5, Right 25, Top 10, Bottom 18 and Left 40, Right 50, Top
            // 12, Bottom 18 give Top 10, Left 5, width 45 and height 8.
            return MakeBox(maxTop, maxLeft, minRight - maxLeft, minBottom - maxTop);
        }
    }
}
