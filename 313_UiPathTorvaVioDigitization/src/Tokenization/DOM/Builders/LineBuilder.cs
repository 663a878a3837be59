/*
 * Builds text lines from raw tokens. An insertion sort orders the tokens by top, then left. The
 * tokens are then swept in that order into TokenLine builders, and a new line starts whenever
 * TokenLine.TryAdd rejects the next token. WordBuilder turns each token line into words under a
 * running line index, and the finished lines are finally sorted by box top. The same
 * wordsWithBaseLineNumber set is passed to every WordBuilder call.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Digitization.Tokenization.Data;
using UiPath.TorvaVio.Digitization.Tokenization.Raw;
using Box = UiPath.DocumentProcessing.Contracts.Box;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders
{
    internal static class LineBuilder
    {
        public static ImmutableArray<Line> BuildHorizontalLines(
            ImmutableArray<RawToken> tokens,
            ImmutableArray<OriginalWord> originalWordsFromSource,
            TokenizationContext context,
            bool useWordIndex,
            int startingLineIndex,
            HashSet<LineWord> wordsWithBaseLineNumber = null)
        {
            // GroupIntoHorizontalLines reads the first token unconditionally, so empty or default
            // input is rejected here.
            if (tokens.IsDefaultOrEmpty)
            {
                throw new System.ArgumentException("tokens array must not be empty", nameof(tokens));
            }

            var lineTokens = GroupIntoHorizontalLines(tokens);
            var lines = ImmutableArray.CreateBuilder<Line>(lineTokens.Length);
            // A null argument gets a fresh set, which is then shared by all lines built in this
            // call.
            wordsWithBaseLineNumber = wordsWithBaseLineNumber ?? new HashSet<LineWord>();
            for (int i = 0; i < lineTokens.Length; i++)
            {
                // Indexes follow the grouping order, which is fixed before the sort by top below.
                var currentLineIndex = startingLineIndex + i;
                var words = WordBuilder.BuildWords(lineTokens[i].BuildLineTokensArray(), originalWordsFromSource, context, useWordIndex, currentLineIndex, wordsWithBaseLineNumber);
                lines.Add(new Line(words, currentLineIndex));
            }

            // Builder.Sort uses Array.Sort, which does not promise to keep the order of lines with
            // equal tops.
            lines.Sort(LinesByTopComparer.Default);

            // The capacity was set to lineTokens.Length and exactly that many lines were added, so
            // MoveToImmutable succeeds.
            return lines.MoveToImmutable();
        }

        private static ImmutableArray<TokenLine> GroupIntoHorizontalLines(ImmutableArray<RawToken> tokens)
        {
            var array = tokens.ToBuilder();
            StableSort(array);

            var result = ImmutableArray.CreateBuilder<TokenLine>();
            var builder = new TokenLine(array[0]);
            for (int i = 1; i < array.Count; i++)
            {
                var currentToken = array[i];

                if (!builder.TryAdd(currentToken))
                {
                    result.Add(builder);
                    builder = new TokenLine(currentToken);
                }
            }

            result.Add(builder);
            return result.ToImmutable();
        }

        /// <summary>
        /// An insertion sort: each element moves left while its predecessor compares strictly
        /// greater. Equal boxes are never swapped, so they keep their input order. It takes
        /// quadratic time in the worst case.
        /// </summary>
        private static void StableSort(ImmutableArray<RawToken>.Builder array)
        {
            // mid: reference to let us know what element we should insert at
            for (int mid = 0; mid < array.Count; mid++)
            {
                for (int i = mid; i > 0 && Compare(array[i - 1].Token.Box, array[i].Token.Box) > 0; i--)
                {
                    var temp = array[i];
                    array[i] = array[i - 1];
                    array[i - 1] = temp;
                }
            }
        }

        /// <summary>
        /// Orders boxes by Top, with Left breaking ties. Example: two boxes with Top 10 and Left 50
        /// and 20 sort as Left 20 first.
        /// </summary>
        private static int Compare(Box first, Box second)
        {

            int result = System.Collections.Generic.Comparer<double>.Default.Compare(first.Top, second.Top);
            if (result == 0)
            {
                return System.Collections.Generic.Comparer<double>.Default.Compare(first.Left, second.Left);
            }

            return result;
        }

        /// <summary>
        /// Orders lines only by Top; Left is ignored.
        /// </summary>
        private sealed class LinesByTopComparer : IComparer<Line>
        {
            public static readonly IComparer<Line> Default = new LinesByTopComparer();

            public int Compare(Line x, Line y)
            {
                return Comparer<double>.Default.Compare(x.Box.Top, y.Box.Top);
            }
        }
    }
}
