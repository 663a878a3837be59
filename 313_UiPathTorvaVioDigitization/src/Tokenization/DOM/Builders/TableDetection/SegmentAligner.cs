using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;

using UiPath.DocumentProcessing.Contracts.Dom;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders.TableDetection
{
    /// <summary>
    /// Pulls the segments of a sparse row into a neighbouring, busier row so a fragmented table row
    /// lines up with its columns.
    /// </summary>
    internal static class SegmentAligner
    {
        private const int SideAlignmentDelta = 2;

        internal static ImmutableArray<ImmutableArray<Segment>.Builder> AlignHorizontally(
            ImmutableArray<ImmutableArray<RawSegment>> segmentsByRow, ProcessingSource tokenizationOrigin)
        {
            var rowBuilders = ImmutableArray.CreateRange(
                segmentsByRow,
                r => ImmutableArray.CreateRange(r, s => new Segment(s.Row, ImmutableArray.Create(s))).ToBuilder());
            
            // should not call Move directly in neither of those two: there may be many new errors
            // only call it directly in private methods below
            // i.e. add new orchestration methods instead if you need to change the order
            MoveSegmentsDown(rowBuilders);
            // Downward moves run first; reversing the order changes which row keeps the segments.
            MoveSegmentsUp(rowBuilders);

            if (tokenizationOrigin == ProcessingSource.TextLayer)
            {
                // This method finds a segment in the first or last row that might be the only one fragmented
                MoveOutliersDown(rowBuilders);
                MoveOutliersUp(rowBuilders);
            }

            return rowBuilders;
        }

        private static void MoveSegmentsDown(
          ImmutableArray<ImmutableArray<Segment>.Builder> rowBuilders)
        {
            for (int i = 0; i < rowBuilders.Length - 1; i++)
            {
                if (ShouldMove(rowBuilders, i, i + 1))
                {
                    Move(rowBuilders, i, i + 1);
                }
            }
        }

        private static void MoveSegmentsUp(
          ImmutableArray<ImmutableArray<Segment>.Builder> rowBuilders)
        {
            for (int i = 1; i < rowBuilders.Length; i++)
            {
                if (ShouldMove(rowBuilders, i, i - 1))
                {
                    Move(rowBuilders, i, i - 1);
                }
            }
        }

        private static void MoveOutliersUp(
          ImmutableArray<ImmutableArray<Segment>.Builder> rowBuilders)
        {
            for (int i = 1; i < rowBuilders.Length; i++)
            {
                // Only the last row, or a row followed by an empty row, with an empty row above
                // it, is moved up by two.
                if (i > 1 && 
                    (i == rowBuilders.Length - 1 || rowBuilders[i + 1].Count == 0) && 
                    rowBuilders[i - 1].Count == 0 && 
                    ShouldMove(rowBuilders, i, i - 2))
                {
                    Move(rowBuilders, i, i - 2);
                }
            }
        }

        private static void MoveOutliersDown(
          ImmutableArray<ImmutableArray<Segment>.Builder> rowBuilders)
        {
            for (int i = 0; i < rowBuilders.Length - 1; i++)
            {
                if (i < rowBuilders.Length - 2 &&
                    (i == 0 || rowBuilders[i - 1].Count == 0) &&
                    rowBuilders[i + 1].Count == 0 &&
                    ShouldMove(rowBuilders, i, i + 2))
                {
                    Move(rowBuilders, i, i + 2);
                }
            }
        }

        /// <summary>
        /// A move is allowed only when the destination has more segments than the source plus the
        /// fragmentation allowance, and no source segment overlaps a destination column range.
        /// </summary>
        private static bool ShouldMove(ImmutableArray<ImmutableArray<Segment>.Builder> rowBuilders, int srcRow, int destRow)
        {
            // Add 4 to the number of potential fragments for every empty row between the source row and the destination row
            // Because of possible image noise, 1 segment becomes 5 
            int fragmentationOffset = rowBuilders[srcRow].Count * (Math.Abs(destRow - srcRow) - 1) * 4;

            // There are no tokens in the destination row
            // or tokens in the destination row that obviously belong to another table
            if (rowBuilders[destRow].Count <= rowBuilders[srcRow].Count + fragmentationOffset)
            {
                return false;
            }

            foreach (var srcSegment in rowBuilders[srcRow])
            {
                // Moving the source segments to the destination row shouldn't 'break' the column structure
                // of the destination segments
                // E.g. Moving a table header onto another and flattening the structure
                if (rowBuilders[destRow].Any(destSegment =>
                    destSegment.VerticallyOverlaps(srcSegment)))
                {
                    return false;
                }
            }

            return true;
        }
        
        internal static ImmutableArray<Segment> GetVerticallyAlignedSegments(this Segment reference, ImmutableArray<Segment> segments)
        {
            return segments.Where(s => AreVerticallyAligned(s, reference))
              .ToImmutableArray();
        }

        internal static bool AreVerticallyAligned(Segment segment, Segment reference)
        {
            return IsLeftAligned(segment, reference) ||
              IsRightAligned(segment, reference) ||
              IsSufficientlyUnder(segment, reference);
        }

        private static bool IsLeftAligned(Segment segment, Segment reference)
        {
            // Starts within 2 columns of each other, e.g. reference first column 40 accepts 38 to
            // 42.
            return segment.FirstCol.IsBetween(reference.FirstCol - SideAlignmentDelta, reference.FirstCol + SideAlignmentDelta);
        }

        private static bool IsRightAligned(Segment segment, Segment reference)
        {
            return segment.LastCol.IsBetween(reference.LastCol - SideAlignmentDelta, reference.LastCol + SideAlignmentDelta);
        }

        private static bool IsSufficientlyUnder(Segment segment, Segment reference)
        {
            return segment.VerticallyOverlaps(reference);
        }
        
        /// <summary>
        /// Merges source into destination ordered by first column and leaves the source empty;
        /// moved segments take the destination row number.
        /// </summary>
        private static void Move(
          ImmutableArray<ImmutableArray<Segment>.Builder> rowBuilders,
          int srcRow, 
          int destRow)
        {
            var srcSegments = rowBuilders[srcRow];
            var destSegments = rowBuilders[destRow];

            if (srcSegments.Count == 0)
            {
                return;
            }

            // dest is empty; just move all segments
            if (destSegments.Count == 0)
            {
                foreach (Segment srcSegment in srcSegments)
                {
                    destSegments.Add(new Segment(destRow, srcSegment.Components));
                }
                srcSegments.Clear();
                return;
            }
            
            // Way of copying where I consider src segments to belong to dest,
            // and set their rows to destRow
            var resultSegments = ImmutableArray.CreateBuilder<Segment>(destSegments.Count + srcSegments.Count);
            int destIndex = 0;
            int srcIndex = 0;
            // The loop ends after Count of both rows items. Equal first columns match neither
            // branch, so nothing is added and the loop never ends; ShouldMove rejects overlapping
            // rows, which prevents that.
            while (destIndex + srcIndex < resultSegments.Capacity)
            {
                // the precedence of dest is higher than source
                if (destIndex < destSegments.Count &&
                    (srcIndex == srcSegments.Count || destSegments[destIndex].FirstCol < srcSegments[srcIndex].FirstCol))
                {
                    resultSegments.Add(destSegments[destIndex]);
                    destIndex++;
                }
                else if (srcIndex < srcSegments.Count && 
                         (destIndex == destSegments.Count || srcSegments[srcIndex].FirstCol < destSegments[destIndex].FirstCol))
                {
                    resultSegments.Add(new Segment(destRow, srcSegments[srcIndex].Components));
                    srcIndex++;
                }
                else
                {
                    // dev failure, we should never be here
                    Debug.Assert(false);
                }
            }

            srcSegments.Clear();
            destSegments.Clear();
            destSegments.AddRange(resultSegments);
        }
        
        [Conditional("DEBUG")]
        private static void EnsureNoOverlap(ImmutableArray<Segment>.Builder source, ImmutableArray<Segment>.Builder destination)
        {
            if (source.Any(s => destination.Any(d => d.VerticallyOverlaps(s))))
            {
                throw new InvalidOperationException("Cannot move segments because there would be overlap");
            }
        }
    }
}
