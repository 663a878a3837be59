/*
 * Splits each line into segments at unusually wide horizontal gaps between words. A break width is
 * computed per line: from gap statistics when the line has more than six words, otherwise as ten
 * times the mean token width. A gap at or above the break ends the current segment. While the
 * segment is short (first gap, or fewer than ten tokens), the gap must also reach the token-width
 * bound. The segments are then sorted by left edge.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;
using UiPath.TorvaVio.Data.Utils;
using UiPath.TorvaVio.Utils;
using Box = UiPath.DocumentProcessing.Contracts.Box;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders
{
    internal static class LineSplitter
    {
        public static ImmutableArray<LineSegments> SplitLines(ImmutableArray<Line> lines)
        {
            var array = ImmutableArray.CreateBuilder<LineSegments>();
            foreach (var line in lines)
            {
                var splits = SplitWordsByHorizontalSpacing(line.Words, line.Number);
                var builder = ImmutableArray.CreateBuilder<Line>();
                builder.AddRange(splits);
                builder.Sort(LinesByLeftComparer.Default);

                array.Add(new LineSegments(builder.ToImmutable()));
            }

            return array.ToImmutable();
        }

        private static IEnumerable<Line> SplitWordsByHorizontalSpacing(ImmutableArray<LineWord> words, int lineNumber)
        {
            var lineBreakSpace = ComputeLineBreakSpace(words);

            // A negative break means a single word or no gap that stands out, so the whole line is
            // kept as one segment.
            if (lineBreakSpace < 0)
            {
                yield return new Line(words, lineNumber);
                yield break;
            }

            var tokenWidthBasedSpace = ComputeLineBreakSpaceBasedOnTokenWidth(words);
            var currentLine = ImmutableArray.CreateBuilder<LineWord>();
            currentLine.Add(words[0]);
            var numberTokensOfCurrentLine = words[0].Tokens.Length;
            for (int i = 1; i < words.Length; i++)
            {
                // The gap is measured against the last word of the current segment, not the whole
                // segment.
                double spaceSince = words[i].Box.HorizontalSpaceBetween(currentLine.Last().Box);
                // Example: with a break of 25 and a token-width bound of 40, a gap of 30 does not
                // split a three-token segment, but it does split a segment of twelve tokens.
                var needsTokenWidthBounding = i == 1 || numberTokensOfCurrentLine < 10;
                if (PrecisionComparer.GreaterOrEqual(spaceSince, lineBreakSpace))
                {
                    if (!needsTokenWidthBounding || PrecisionComparer.GreaterOrEqual(spaceSince, tokenWidthBasedSpace))
                    {
                        yield return new Line(currentLine.ToImmutable(), lineNumber);
                        // ToImmutable copied the words into the yielded line, so the builder can
                        // be cleared and reused.
                        currentLine.Clear();
                        numberTokensOfCurrentLine = 0;
                    }
                }

                currentLine.Add(words[i]);
                numberTokensOfCurrentLine += words[i].Tokens.Length;
            }

            yield return new Line(currentLine.ToImmutable(), lineNumber);
        }

        /// <summary>
        /// For lines of more than six words, the floored gaps are sorted, the gap at index
        /// floor(n·0.8) is taken as the reference, and the first gap larger than four times it is
        /// returned. Example: the gaps [2,2,3,3,4,20] give a reference of 4 (index 4) and a limit
        /// of 16, so the break is 20.
        /// </summary>
        private static double ComputeLineBreakSpace(ImmutableArray<LineWord> words)
        {
            const int minWordForStatistics = 6;
            const double acceptanceInterval = .8;
            const double multiplier = 4;

            if (words.Length == 1)
            {
                return -1;
            }

            if (words.Length <= minWordForStatistics)
            {
                return ComputeLineBreakSpaceBasedOnTokenWidth(words);
            }

            var array = HorizontalSpacesBetween(words);
            System.Array.Sort(array);
            // The index is at most floor(0.8·n), which is below n, so it stays within the array.
            var percentile = array[(int)(array.Length * acceptanceInterval)];
            foreach (var space in array)
            {
                if (space > percentile * multiplier)
                {
                    return space;
                }
            }

            return -1;
        }

        private static double[] HorizontalSpacesBetween(ImmutableArray<LineWord> words)
        {
            var array = new double[words.Length - 1];
            Box last = words.First().Box;
            for (int i = 1; i < words.Length; i++)
            {
                // Gaps are floored to whole units before the statistics are computed.
                array[i - 1] = System.Math.Floor(last.HorizontalSpaceBetween(words[i].Box));
                last = words[i].Box;
            }

            return array;
        }

        /// <summary>
        /// Returns ten times the mean width of all tokens in the line. Example: token widths 5 and
        /// 7 give a mean of 6 and a bound of 60.
        /// </summary>
        private static double ComputeLineBreakSpaceBasedOnTokenWidth(ImmutableArray<LineWord> words)
        {
            const double spaceStatistics = 10;

            var sum = 0d;
            var count = 0d;
            foreach (var t in words)
            {
                foreach (var token in t.Tokens)
                {
                    sum += token.Box.Width;
                    count++;
                }
            }

            return sum / count * spaceStatistics;
        }


        /// <summary>
        /// Orders segments by left edge only.
        /// </summary>
        private sealed class LinesByLeftComparer : IComparer<Line>
        {
            public static readonly IComparer<Line> Default = new LinesByLeftComparer();
            public int Compare(Line x, Line y)
            {
                return Comparer<double>.Default.Compare(x.Box.Left, y.Box.Left);
            }
        }
    }
}
