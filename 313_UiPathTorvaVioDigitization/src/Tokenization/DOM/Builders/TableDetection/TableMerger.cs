/*
 * Post-processes the segment tables found on a page, in a fixed order: header expansion, removal
 * of overlapping tables, merging of vertically neighbouring tables, then false-positive cleanup by
 * TableCleaner. The two merge rules are separate nested classes, and both require the tables to be
 * close and to have only blank rows between them. PiecesOfSameTableMerger joins two tables with
 * the same aligned columns. TallyRowMerger attaches a lone one-row table below a multi-row table
 * as its last row.
 */
using System.Collections.Immutable;
using System.Linq;
using Math = System.Math;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders.TableDetection
{
    internal static class TableMerger
    {
        internal static void MergeTables(ImmutableArray<SegmentTable>.Builder tables, int pageWidth, ImmutableArray<ImmutableArray<Segment>> segmentsByRow)
        {
            TableHeaderExpander.ExpandHeader(tables, segmentsByRow, pageWidth);
            // Overlaps are removed before merging, so the merge step only ever compares tables
            // that do not overlap.
            RemoveTablesThatOverlapOtherTables(tables);
            Merge(tables, segmentsByRow);
            TableCleaner.RemoveFalsePositives(tables, pageWidth, segmentsByRow);
        }

        private static void RemoveTablesThatOverlapOtherTables(ImmutableArray<SegmentTable>.Builder tables)
        {
            // Walks from the last table backward and removes every earlier table that overlaps it,
            // so later tables survive. Each removal shifts the current table down one index, which
            // the decrement of i follows. Example: [A, B, C] with C overlapping A leaves [B, C],
            // with i now pointing at C.
            for (var i = tables.Count - 1; i > 0; i--)
            {
                var table = tables[i];
                for (var j = i - 1; j >= 0; j--)
                {
                    if (table.Overlaps(tables[j]) == false)
                    {
                        continue;
                    }

                    tables.RemoveAt(j);
                    i--;
                }
            }
        }

        private static void Merge(ImmutableArray<SegmentTable>.Builder tables, ImmutableArray<ImmutableArray<Segment>> segmentsByRow)
        {
            var i = 0;
            // Only neighbouring pairs in list order are compared. After a merge, i stays put, so
            // the merged table is tried against the next one and chains of pieces collapse into
            // one table.
            while (i < tables.Count - 1)
            {
                var upper = tables[i];
                var lower = tables[i + 1];

                if (PiecesOfSameTableMerger.AreCriteriaMet(upper, lower, segmentsByRow))
                {
                    tables.RemoveAt(i+1);
                    tables[i] = PiecesOfSameTableMerger.Merge(upper, lower);
                }
                else if (TallyRowMerger.AreCriteriaMet(upper, lower, segmentsByRow))
                {
                    tables.RemoveAt(i+1);
                    tables[i] = TallyRowMerger.Merge(upper, lower);
                }
                else
                {
                    i++;
                }
            }
        }

        private static bool AreAdjacent(SegmentTable upper, SegmentTable lower, ImmutableArray<ImmutableArray<Segment>> segmentsByRow)
        {
            // Rows strictly between the two boxes must hold no segments; with no rows between
            // them, the tables count as adjacent.
            for (var rowIndex = upper.Box.Bottom + 1; rowIndex < lower.Box.Top; rowIndex++)
            {
                if (segmentsByRow[rowIndex].Length > 0)
                {
                    return false;
                }
            }

            return true;
        }

        private static class TallyRowMerger
        {
            public static SegmentTable Merge(SegmentTable upper, SegmentTable lower)
            {
                // The reference row is the first upper row with no empty segment; First throws if
                // no such row exists.
                var reference = upper.Rows.First(r => r.Segments.All(s => s.IsEmpty == false)).Segments;
                var potential = lower.Rows.Single().Segments;
                var bottomRowBuilder = ImmutableArray.CreateBuilder<Segment>(upper.ColumnCount);

                // For each upper column, the first aligned segment of the lone lower row is taken,
                // or an empty segment on that row. The new bottom row therefore has one segment
                // per reference column.
                foreach (var referenceSegment in reference)
                {
                    var alignedSegments = SegmentAligner.GetVerticallyAlignedSegments(referenceSegment, potential);

                    if (alignedSegments.Length > 0)
                    {
                        bottomRowBuilder.Add(alignedSegments[0]);
                    }
                    else
                    {
                        bottomRowBuilder.Add(new Segment(potential[0].Row));
                    }
                }

                // Capacity is exact because lower has a single row, which MoveToImmutable needs:
                // upper rows plus one rebuilt row.
                var tableBuilder = ImmutableArray.CreateBuilder<SegmentTable.Row>(upper.RowCount + lower.RowCount);

                tableBuilder.AddRange(upper.Rows);
                tableBuilder.Add(new SegmentTable.Row(bottomRowBuilder.MoveToImmutable()));

                return new SegmentTable(tableBuilder.MoveToImmutable());
            }

            public static bool AreCriteriaMet(SegmentTable upper, SegmentTable lower, ImmutableArray<ImmutableArray<Segment>> segmentsByRow)
            {
                // RowCount is tested first, so Single in the later checks only runs on a one-row
                // lower table.
                return lower.RowCount == 1
                       && upper.RowCount > 1
                       && lower.ColumnCount <= upper.ColumnCount
                       && AreExistingColumnsAligned(upper, lower)
                       && AreCloseEnough(upper, lower)
                       && TableMerger.AreAdjacent(upper, lower, segmentsByRow)
                       && LowerIsNotTooCloseToOtherContent(lower, segmentsByRow);
            }

            private static bool LowerIsNotTooCloseToOtherContent(SegmentTable lower, ImmutableArray<ImmutableArray<Segment>> segmentsByRow)
            {
                var lowerBottom = lower.Box.Bottom;
                // The lone row must be followed by at least three blank rows (or the page end), so
                // it does not belong to content below.
                for (var rowIndex = lowerBottom + 1; rowIndex < segmentsByRow.Length && rowIndex - lowerBottom <= 3; rowIndex++)
                {
                    if (segmentsByRow[rowIndex].Length > 0)
                    {
                        return false;
                    }
                }

                return true;
            }

            private static bool AreExistingColumnsAligned(SegmentTable upper, SegmentTable lower)
            {
                var upperReferenceRow = upper.Rows.First(r => r.Segments.All(s => s.IsEmpty == false));

                // Every lower segment must align with exactly one reference column, not zero and
                // not several.
                return lower.Rows.Single().Segments.All(l => SegmentAligner.GetVerticallyAlignedSegments(l, upperReferenceRow.Segments).Length == 1);
            }

            private static bool AreCloseEnough(SegmentTable upper, SegmentTable lower)
            {
                // Example: upper bottom 40 and lower top 46 pass (gap 6); a lower top of 47 does
                // not.
                return lower.Box.Top - upper.Box.Bottom <= 6;
            }
        }

        private static class PiecesOfSameTableMerger
        {
            public static SegmentTable Merge(SegmentTable upper, SegmentTable lower)
            {
                var tableBuilder = ImmutableArray.CreateBuilder<SegmentTable.Row>(upper.RowCount + lower.RowCount);

                tableBuilder.AddRange(upper.Rows);
                tableBuilder.AddRange(lower.Rows);

                return new SegmentTable(tableBuilder.MoveToImmutable());
            }

            public static bool AreCriteriaMet(SegmentTable upper, SegmentTable lower, ImmutableArray<ImmutableArray<Segment>> segmentsByRow)
            {
                // Equal column counts let AreAllColumnsAligned compare columns index by index.
                return upper.ColumnCount == lower.ColumnCount
                       && AreAllColumnsAligned(upper, lower)
                       && AreCloseEnough(upper, lower)
                       && TableMerger.AreAdjacent(upper, lower, segmentsByRow);
            }

            private static bool AreAllColumnsAligned(SegmentTable upper, SegmentTable lower)
            {
                // Each table's reference row is its first row with no empty segment; First throws
                // if a table has none.
                var upperReferenceRow = upper.Rows.First(r => r.Segments.All(s => s.IsEmpty == false));
                var lowerReferenceRow = lower.Rows.First(r => r.Segments.All(s => s.IsEmpty == false));

                for (var columnIndex = 0; columnIndex < upperReferenceRow.SegmentCount; columnIndex++)
                {
                    if (SegmentAligner.AreVerticallyAligned(upperReferenceRow.Segments[columnIndex], lowerReferenceRow.Segments[columnIndex]) == false)
                    {
                        return false;
                    }
                }

                return true;
            }

            private static bool AreCloseEnough(SegmentTable upper, SegmentTable lower)
            {
                // Allows a gap of up to 8 rows, wider than the 6 allowed for a tally row.
                return lower.Box.Top - upper.Box.Bottom <= 8;
            }
        }
    }
}
