/*
 * Produces the final per-row segments for table detection. Raw runs from the canvas are first
 * aligned across rows by SegmentAligner.AlignHorizontally, then merged within each row, and the
 * mutable row builders are frozen at the end. Merging is two passes per row: close neighbours are
 * joined first, then single-column outliers are attached to a nearby wider neighbour. Both passes
 * edit the row builder in place and rely on its segments being ordered by column.
 */
using System.Collections.Immutable;

using UiPath.DocumentProcessing.Contracts.Dom;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders.TableDetection
{
    internal static class SegmentBuilder
    {
        internal static ImmutableArray<ImmutableArray<Segment>> GetSegmentsByRow(Canvas canvas, ProcessingSource tokenizationOrigin)
        {
            var movedSegmentsByRow = SegmentAligner.AlignHorizontally(RawSegmentsBuilder.GetRawSegmentsByRow(canvas), tokenizationOrigin);
            Merge(movedSegmentsByRow);
            return ImmutableArray.CreateRange(movedSegmentsByRow, rowBuilder => rowBuilder.ToImmutable());
        }

        private static void Merge(ImmutableArray<ImmutableArray<Segment>.Builder> movedSegmentsByRow)
        {
            foreach (var rowSegments in movedSegmentsByRow)
            {
                MergeCloseSegments(rowSegments);
                MergeOutliers(rowSegments);
            }
        }

        private static void MergeCloseSegments(ImmutableArray<Segment>.Builder rowSegments)
        {
            int i = 0;
            while (i < rowSegments.Count - 1)
            {
                var s1 = rowSegments[i];
                var s2 = rowSegments[i + 1];
                // Merges when s2's first column minus s1's last column is at most 5, e.g. 10 and
                // 15 merge but 10 and 16 do not; i stays put so the merged segment is tested
                // against the next one too.
                if (s2.FirstCol - s1.LastCol <= 5)
                {
                    // Note that merging segments that only differ in components is also beneficial
                    var merged = Segment.Merge(s1, s2);
                    rowSegments.RemoveAt(i + 1);
                    rowSegments[i] = merged;
                }
                else
                {
                    i++;
                }
            }
        }

        private static void MergeOutliers(ImmutableArray<Segment>.Builder rowSegments)
        {
            for (int i = 0; i < rowSegments.Count; i++)
            {
                if (rowSegments[i].Length == 1)
                {
                    // Gaps count the empty columns between segments. A gap stays 0 when there is
                    // no neighbour or the neighbour is itself one column wide, and a 0 gap never
                    // triggers a merge on that side.
                    var gapToLeftSegment = 0;
                    var gapToRightSegment = 0;
                    if (i > 0)
                    {
                        if (rowSegments[i - 1].Length > 1)
                        {
                            gapToLeftSegment = rowSegments[i].FirstCol - rowSegments[i - 1].LastCol - 1;
                        }
                    }

                    if (i < rowSegments.Count - 1)
                    {
                        if (rowSegments[i + 1].Length > 1)
                        {
                            gapToRightSegment = rowSegments[i + 1].FirstCol - rowSegments[i].LastCol - 1;
                        }
                    }

                    // Right is preferred unless it is more than one column farther than left, and
                    // always for the first segment. For example, segments 0-9, 14-14 and 17-30
                    // give gaps 4 and 2, so 14 joins 17-30 to form 14-30.
                    if (gapToRightSegment <= gapToLeftSegment + 1 || i == 0)
                    {
                        if (gapToRightSegment > 0 &&
                            gapToRightSegment <= 12)
                        {
                            // The right neighbour's components go after the outlier's to keep
                            // left-to-right order, then the neighbour is removed.
                            rowSegments[i] = new Segment(rowSegments[i].Row, rowSegments[i].Components.AddRange(rowSegments[i + 1].Components));
                            rowSegments.RemoveAt(i + 1);
                            continue;
                        }
                    }

                    // Left is used only when strictly closer than right, or for the last segment,
                    // and only for gaps of 1 to 12.
                    if (gapToLeftSegment < gapToRightSegment || 
                        i == rowSegments.Count - 1)
                    {
                        if (gapToLeftSegment > 0 &&
                            gapToLeftSegment <= 12)
                        {
                            // The left neighbour's components go first, so the merged segment
                            // starts where that neighbour started; removing i - 1 shifts the
                            // merged segment to index i - 1.
                            rowSegments[i] = new Segment(rowSegments[i].Row, rowSegments[i - 1].Components.AddRange(rowSegments[i].Components));
                            rowSegments.RemoveAt(i - 1);
                        }
                    }
                }
            }
        }
    }
}
