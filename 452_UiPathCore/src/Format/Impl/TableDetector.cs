/*
 * Rebuilds a grid of strings from text pieces that carry horizontal positions. A concrete detector
 * first groups the pieces into lines; ChunkBasedDetector does this from rectangles by merging
 * pieces whose vertical spans overlap. PositionalDetector.Detect then infers column ranges from
 * all lines together and fills each cell by joining the line's pieces that overlap that column.
 * TextRange is the shared inclusive interval for both vertical and horizontal spans.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;

namespace UiPath.Core.Format.Impl
{
    /// <summary>
    /// Inclusive interval of positions, used for line heights, chunk widths and column widths
    /// alike. Text is set only on chunks.
    /// </summary>
    internal class TextRange
    {
        /// <summary>
        /// Default range, Start = 0, End = -1
        /// </summary>
        public static readonly TextRange Empty = 
            new TextRange {Start = 0, End = -1};

        internal int Start { get; set; }

        internal int End { get; set; }

        internal string Text { get; set; }

        /// <summary>
        /// Determines whether there is an overlap between two positional text ranges
        /// </summary>
        internal bool Overlaps(TextRange range)
        {
            // Equals is not overridden, so this is a reference check. Only the shared Empty
            // instance is excluded, not another range that holds 0 and -1.
            if (Equals(Empty) || range.Equals(Empty))
            {
                return false;
            }

            // Both ends are inclusive: [3,7] and [7,10] overlap, while [3,6] and [7,10] do not.
            return Start <= range.End && !(End < range.Start);
        }

        internal bool Overlaps(int value)
        {
            return Start <= value && !(End < value);
        }
    }

    internal class Line
    {
        internal int Count => Chunks.Count;

        internal List<TextRange> Chunks { get; } = new List<TextRange>();
    }

    internal interface ITableDetector
    {
        string[,] Detect();
    }

    internal abstract class PositionalDetector : ITableDetector
    {
        private static readonly string[,] Empty = new string[0, 0];
        protected const char Space = ' ';

        /// <summary>
        /// Produces one row per line and one column per detected range. A line with nothing under a
        /// column gets an empty string there, never null.
        /// </summary>
        public string[,] Detect()
        {
            var lines = DetectLines();

            if (lines == null || lines.Length == 0)
            {
                return Empty;
            }

            var columns = DetectColumns(lines);
            var table = new string[lines.Length, columns.Length];

            for (var j = 0; j < lines.Length; j++)
            {
                for (var k = 0; k < columns.Length; k++)
                {
                    table[j, k] = GetCell(lines, j, columns[k]);
                }
            }

            return table;
        }

        protected abstract Line[] DetectLines();

        /// <summary>
        /// A chunk that spans two column ranges appears in both cells. Null or empty texts are
        /// skipped, and the rest are joined with single spaces in chunk order.
        /// </summary>
        protected virtual string GetCell(Line[] lines, int line, TextRange range)
        {
            var chunks = lines[line].Chunks.Where(chunk => chunk.Overlaps(range));
            var builder = new StringBuilder();

            foreach (var chunk in chunks)
            {
                if (string.IsNullOrEmpty(chunk.Text))
                {
                    continue;
                }

                if (builder.Length > 0)
                {
                    builder.Append(Space);
                }

                builder.Append(chunk.Text);
            }

            return builder.ToString();
        }

        // Detects columns by their boundaries, Note that not all the text portions in a row having the same Start/End
        // Algorithm is: find the min char position amongs the remaining lines, then traverse fwd until the End is no longer overlapping.
        // if End change, restart the traversal until no change is done.
        //
        // start1 start2 start3
        // eee    1      ddd
        //     ccc 2  fff
        // bbb    2
        // aaa   2
        protected TextRange[] DetectColumns(Line[] lines)
        {
            var columns = new List<TextRange>();
            // Lines with no chunks are dropped first. Each row must list its chunks by ascending
            // Start for the break in the scan below to hold.
            IEnumerable<IEnumerable<TextRange>> rows = lines.Where(line => line.Count > 0).Select(line => line.Chunks).ToList();

            // Worked example: row A holds [0,3] and [10,12], row B holds [2,6] and [11,14]. The
            // seed is [0,3], and B's [2,6] stretches the end to 6, giving column [0,6]. What
            // remains gives column [10,14].
            while (rows.Count() > 0)
            {
                // Find the min start position of all the remaining lines so far.
                var lineMin = new TextRange {Start = int.MaxValue, End = int.MinValue};

                foreach (var row in rows)
                {
                    // Among the rows' first chunks, the one with the smallest Start seeds the
                    // column; on a tie, the earlier row wins.
                    var chunk = row.First();

                    if (chunk.Start < lineMin.Start)
                    {
                        lineMin = chunk;
                    }
                }

                var columnEnd = lineMin.End;
                int last;

                do
                {
                    last = columnEnd;

                    foreach (var row in rows)
                    {
                        foreach (var chunk in row)
                        {
                            if (chunk.Start > columnEnd)
                            {
                                break;
                            }

                            if (!chunk.Overlaps(columnEnd))
                            {
                                continue;
                            }

                            // A chunk that contains columnEnd has End >= columnEnd, so the end
                            // only grows. The do-while repeats until a full pass leaves it
                            // unchanged.
                            columnEnd = chunk.End;
                        }
                    }
                } while (columnEnd > last);

                columns.Add(new TextRange {Start = lineMin.Start, End = last});

                // Every chunk starting at or before the settled end is consumed, including chunks
                // lying wholly inside the column. Rows left empty drop out, which ends the loop.
                rows = rows
                        .Select(line => line.Where(chunk => chunk.Start > last))
                        .Where(line => line.Count() > 0)
                        .ToList();
            }

            return columns.ToArray();
        }
    }

    internal class ChunkBasedDetector : PositionalDetector
    {
        private IEnumerable<KeyValuePair<Rectangle, string>> _textChunks;

        internal ChunkBasedDetector(IEnumerable<KeyValuePair<Rectangle, string>> textChunks)
        {
            _textChunks = textChunks;
        }

        protected override Line[] DetectLines()
        {
            // Null or empty input returns null, which Detect turns into the empty 0×0 table.
            if (_textChunks == null || _textChunks.Count() <= 0)
            {
                return null;
            }

            _textChunks = _textChunks.OrderBy(chunk => chunk, new PositionalTextComparer());

            var lines = new List<Line>();
            var lastProcessedLine = new TextRange {Start = int.MaxValue, End = int.MinValue};

            foreach (var chunk in _textChunks)
            {
                var line = lines.LastOrDefault();

                // The tracked span is never reset, so it runs from the first top to the largest
                // bottom seen so far. A chunk starts a new line only when its top lies below every
                // earlier chunk's bottom: spans 0–10, 5–12 and 13–20 give two lines.
                if (line is null || !lastProcessedLine.Overlaps(chunk.Key.Top) && !lastProcessedLine.Overlaps(chunk.Key.Bottom))
                {
                    line = new Line();
                    lines.Add(line);
                }

                line.Chunks.Add(new TextRange {Start = chunk.Key.Left, End = chunk.Key.Right, Text = chunk.Value});

                lastProcessedLine.Start = Math.Min(lastProcessedLine.Start, chunk.Key.Top);
                lastProcessedLine.End = Math.Max(lastProcessedLine.End, chunk.Key.Bottom);
            }

            return lines.ToArray();
        }

        private class PositionalTextComparer : IComparer<KeyValuePair<Rectangle, string>>
        {
            public int Compare(KeyValuePair<Rectangle, string> chunk1, KeyValuePair<Rectangle, string> chunk2)
            {
                // Sorts top to bottom, then left to right among equal tops.
                if (chunk1.Key.Top == chunk2.Key.Top)
                {
                    return chunk1.Key.Left - chunk2.Key.Left;
                }

                return chunk1.Key.Top - chunk2.Key.Top;
            }
        }
    }
}
