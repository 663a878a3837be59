/*
 * Holds a detected table as ordered rows of segments together with its bounding box and a
 * confidence value. Both constructors compute the box from the rows, so they need a non-empty row
 * list in which every row has at least one non-empty segment; otherwise the LINQ First and Last
 * calls throw. Confidence starts at 1 and changes only by creating a copy through WithConfidence.
 */
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders.TableDetection
{
    /// <summary>
    /// Collection of segments organized by rows.
    /// </summary>
    internal struct SegmentTable
    {
        public readonly ImmutableArray<Row> Rows;
        public readonly TableBox Box;
        public readonly float Confidence;

        public int RowCount => Rows.Length;
        /// <summary>
        /// Column count is taken from the first row alone.
        /// </summary>
        public int ColumnCount => Rows[0].SegmentCount;

        public SegmentTable(ImmutableArray<Row> rows)
        {
            Rows = rows;
            Confidence = 1f;
            Box = GetBox(rows);
        }

        private SegmentTable(ImmutableArray<Row> rows, float confidence)
        {
            Rows = rows;
            Confidence = confidence;
            Box = GetBox(rows);
        }

        public bool Overlaps(SegmentTable other)
        {
            // Only vertical ranges are compared, inclusively: tables spanning rows 10-20 and 20-25
            // overlap whatever their columns.
            return Box.Top <= other.Box.Top && other.Box.Top <= Box.Bottom ||
                   other.Box.Top <= Box.Top && Box.Top <= other.Box.Bottom;
        }

        public SegmentTable WithConfidence(float confidence)
        {
            // Returns a new table with the same rows; the box is recomputed from them.
            return new SegmentTable(Rows, confidence);
        }

        private static TableBox GetBox(ImmutableArray<Row> rows)
        {
            // Top and bottom come from the row of the first non-empty segment in the first and
            // last rows, so rows must be in top-to-bottom order. Left and right are the extreme
            // columns over all rows.
            var top = rows.First().Segments.First(s => !s.IsEmpty).Row;
            var bottom = rows.Last().Segments.First(s => !s.IsEmpty).Row;
            var left = rows.Min(r => r.Segments.First(s => !s.IsEmpty).FirstCol);
            var right = rows.Max(r => r.Segments.Last(s => !s.IsEmpty).LastCol);
            return new TableBox(top, left, bottom, right);
        }

        public override string ToString()
        {
            return $"T : {Box.Top}, B : {Box.Bottom}, H : {RowCount}, W : {ColumnCount}";
        }
        
        [DebuggerDisplay("W : {SegmentCount}")]
        internal struct Row
        {
            public readonly ImmutableArray<Segment> Segments;
            public int SegmentCount => Segments.Length;

            public Row(ImmutableArray<Segment> segments)
            {
                Segments = segments;
            }
        }

        internal struct TableBox
        {
            public readonly int Top;
            public readonly int Left;
            public readonly int Bottom;
            public readonly int Right;

            public TableBox(int top, int left, int bottom, int right)
            {
                Top = top;
                Left = left;
                Bottom = bottom;
                Right = right;
            }
        }
    }
}
