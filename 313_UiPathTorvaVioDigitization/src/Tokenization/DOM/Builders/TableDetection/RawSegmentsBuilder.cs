/*
 * Turns a binary canvas into horizontal runs of set cells and defines the segment types the
 * table-detection code passes around. GetRawSegmentsByRow walks each BitArray row of
 * canvas.BinarySurface and records every maximal run of true bits as a RawSegment with inclusive
 * first and last columns. A Segment groups one or more RawSegments from one row. Its extent comes
 * from its first and last component, and Merge concatenates component lists, so callers must keep
 * components ordered left to right.
 */
using System;
using System.Collections;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders.TableDetection
{
    internal static class RawSegmentsBuilder
    {
        public static ImmutableArray<ImmutableArray<RawSegment>> GetRawSegmentsByRow(Canvas canvas)
        {
            // Capacity equals the row count and exactly one entry is added per row, which
            // MoveToImmutable requires; the loop index becomes the row number stored in each
            // segment.
            var result = ImmutableArray.CreateBuilder<ImmutableArray<RawSegment>>(canvas.BinarySurface.Length);
            for (int i = 0; i < canvas.BinarySurface.Length; i++)
            {
                result.Add(GetRawSegmentsForRow(canvas.BinarySurface[i], i));
            }

            return result.MoveToImmutable();
        }

        private static ImmutableArray<RawSegment> GetRawSegmentsForRow(BitArray row, int rowNumber)
        {
            var segments = ImmutableArray.CreateBuilder<RawSegment>();
            // Each outer step starts a candidate run at j and advances j over true bits; the outer
            // j++ then skips the false bit that ended the run. For bits 0,1,1,0,1 this yields
            // columns 1-2 and 4-4.
            for (int j = 0; j < row.Length; j++)
            {
                var first = j;
                while (j < row.Length && row[j])
                {
                    j++;
                }

                if (j - first >= 1)
                {
                    // LastCol is inclusive, hence j - 1.
                    segments.Add(new RawSegment(rowNumber, first, j - 1));
                }
            }

            return segments.ToImmutable();
        }
    }

    [DebuggerDisplay("{Row}, {FirstCol} - {LastCol}")]
    internal struct RawSegment
    {
        public readonly int Row;
        public readonly int FirstCol;
        public readonly int LastCol;

        public RawSegment(int row, int firstCol, int lastCol)
        {
            this.Row = row;
            this.FirstCol = firstCol;
            this.LastCol = lastCol;
        }
    }
    [DebuggerDisplay("{Row}, {FirstCol} - {LastCol}")]
    internal struct Segment : IEquatable<Segment>
    {
        public readonly int Row;
        public readonly ImmutableArray<RawSegment> Components;

        /// <summary>
        /// Columns are inclusive, so a segment covering 3 to 5 has Length 3; an empty segment
        /// reports 0.
        /// </summary>
        public int Length => IsEmpty ? 0 : LastCol - FirstCol + 1;
        /// <summary>
        /// A segment with no components reads -1 at both ends, which is what marks it empty.
        /// </summary>
        public bool IsEmpty => FirstCol == -1 && LastCol == -1;

        /// <summary>
        /// Extent comes only from the first and last component, so it is correct only while
        /// Components are ordered left to right.
        /// </summary>
        public int FirstCol => !Components.IsEmpty ? Components.First().FirstCol : -1;
        public int LastCol => !Components.IsEmpty ? Components.Last().LastCol : -1; 

        public Segment(int row)
          : this(row, ImmutableArray<RawSegment>.Empty)
        {
        }
        
        public Segment(int row, ImmutableArray<RawSegment> components)
        {
            this.Row = row;
            this.Components = components;
        }

        public static Segment Merge(Segment first, Segment second)
        {
            // Keeps first's row and appends second's components after first's, so the merged
            // extent runs from first.FirstCol to second.LastCol.
            return new Segment(first.Row, first.Components.AddRange(second.Components));
        }

        /// <returns> True if <paramref name="other"/> start of an end is contained in this segment. </returns>
        public bool VerticallyOverlaps(Segment other)
        {
            if (IsEmpty || other.IsEmpty)
            {
                return false;
            }

            // True when either segment's start falls inside the other's inclusive column range,
            // i.e. the ranges intersect; touching ends such as 2-5 and 5-8 count.
            return FirstCol <= other.FirstCol && other.FirstCol <= LastCol ||
                   other.FirstCol <= FirstCol && FirstCol <= other.LastCol;
        }

        public bool Equals(Segment other)
        {
            // Equality compares row and extent only, so segments with different component lists
            // but the same span are equal.
            return Row == other.Row && FirstCol == other.FirstCol && LastCol == other.LastCol;
        }

        public override bool Equals(object obj)
        {
            return obj is Segment other && Equals(other);
        }

        public override int GetHashCode()
        {
            return Row ^ FirstCol ^ LastCol;
        }

        public static bool operator ==(Segment s1, Segment s2)
        {
            return s1.Equals(s2);
        }

        public static bool operator !=(Segment s1, Segment s2)
        {
            return !s1.Equals(s2);
        }
    }
}
