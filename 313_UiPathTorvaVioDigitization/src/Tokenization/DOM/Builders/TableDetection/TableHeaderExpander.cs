/*
 * Grows each detected segment table upward by taking rows just above it that look like extra
 * header rows. The scan starts at the row above a table's top and skips blank rows, giving up
 * after two consecutive blanks. Each non-blank row must pass FitTogether against the table's
 * reference row, which is the first row with every column widened to span all later rows. Accepted
 * rows are aligned to the reference columns and placed before the existing rows, and the table in
 * the builder is replaced.
 */
using System.Collections.Immutable;
using System.Linq;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders.TableDetection
{
    internal static class TableHeaderExpander
    {
        internal static void ExpandHeader(ImmutableArray<SegmentTable>.Builder tables, ImmutableArray<ImmutableArray<Segment>> segmentsByRow, int pageWidth)
        {
            for (var tableIndex = 0; tableIndex < tables.Count; tableIndex++)
            {
                var referenceRow = GetTableReferenceRow(tables[tableIndex]);
                var extraSegmentsBuilder = ImmutableArray.CreateBuilder<SegmentTable.Row>();

                var whiteLineCounter = 0;
                // segmentsByRow is indexed by row, so the scan walks from the row directly above
                // the table's top toward row 0.
                var checkRow = tables[tableIndex].Box.Top - 1;

                // Two blank rows in a row end the search. Example: with top 20, row 19 blank
                // (count 1), row 18 fits and resets the count, rows 17 and 16 blank stop the scan.
                while (checkRow >= 0 && whiteLineCounter < 2)
                {
                    var segments = segmentsByRow[checkRow--];

                    if (segments.Length == 0)
                    {
                        whiteLineCounter++;
                        continue;
                    }

                    whiteLineCounter = 0;

                    // The first non-blank row that does not fit stops the scan, so header rows are
                    // only taken from a run that starts next to the table.
                    if (!FitTogether(segments, referenceRow, segmentsByRow, pageWidth))
                    {
                        break;
                    }

                    // Inserting at index 0 keeps the collected rows in top-to-bottom page order
                    // even though the scan goes upward.
                    extraSegmentsBuilder.Insert(0, GetExtraHeaderRow(referenceRow, segments));
                }

                if (extraSegmentsBuilder.Count > 0)
                {
                    var tableBuilder = ImmutableArray.CreateBuilder<SegmentTable.Row>(extraSegmentsBuilder.Count + tables[tableIndex].RowCount);

                    tableBuilder.AddRange(extraSegmentsBuilder);
                    tableBuilder.AddRange(tables[tableIndex].Rows);

                    tables[tableIndex] = new SegmentTable(tableBuilder.MoveToImmutable());
                }
            }
        }

        private static bool FitTogether(ImmutableArray<Segment> potentialExtraSegments, ImmutableArray<Segment> tableReferenceRow, ImmutableArray<ImmutableArray<Segment>> segmentsByRow, int pageWidth)
        {
            // A candidate row must cover no more than 0.905 of the page width and must not sit
            // within two rows below such a wide row. It must stay within 9 columns of the table's
            // left and right edges, have no more segments than the table has columns, and dock
            // each segment onto a distinct column.
            return potentialExtraSegments.GetCoverage(pageWidth) <= 0.905f
                   && !AreTooCloseToNonTable(potentialExtraSegments, segmentsByRow, pageWidth)
                   && !IsMuchWiderThanTable(potentialExtraSegments, tableReferenceRow)
                   && potentialExtraSegments.Length <= tableReferenceRow.Length
                   && AreAllSegmentsVerticallyAligned(tableReferenceRow, potentialExtraSegments);
        }

        private static ImmutableArray<Segment> GetTableReferenceRow(SegmentTable table)
        {
            // Starts from the first row's segments and widens each column to the leftmost FirstCol
            // and rightmost LastCol seen in any later non-empty cell. The result is a column
            // envelope that carries the first row's row index.
            var row = table.Rows[0].Segments.ToBuilder();
            var rowIndex = row[0].Row;

            for (var tableRowIndex = 1; tableRowIndex < table.RowCount; tableRowIndex++)
            {
                for (var segmentIndex = 0; segmentIndex < table.ColumnCount; segmentIndex++)
                {
                    var segment = table.Rows[tableRowIndex].Segments[segmentIndex];

                    if (segment.IsEmpty)
                    {
                        continue;
                    }

                    var firstCol = System.Math.Min(row[segmentIndex].FirstCol, segment.FirstCol);
                    var lastCol = System.Math.Max(row[segmentIndex].LastCol, segment.LastCol);

                    row[segmentIndex] = new Segment(rowIndex, ImmutableArray.Create(new RawSegment(rowIndex, firstCol, lastCol)));
                }
            }

            return row.MoveToImmutable() ;
        }

        private static bool AreTooCloseToNonTable(ImmutableArray<Segment> potentialExtraSegments, ImmutableArray<ImmutableArray<Segment>> segmentsByRow, int pageWidth)
        {
            // Checks at most the two rows directly above the candidate, stopping at row 0.
            for (var rowIndex = potentialExtraSegments[0].Row - 1;
                 rowIndex >= 0 && potentialExtraSegments[0].Row - rowIndex <= 2;
                 rowIndex--)
            {
                if (segmentsByRow[rowIndex].GetCoverage(pageWidth) > 0.905f)
                {
                    return true;
                }
            }

            return false;
        }

        private static SegmentTable.Row GetExtraHeaderRow(ImmutableArray<Segment> referenceTableRow, ImmutableArray<Segment> extraHeaderRow)
        {
            // The result always has one segment per reference column, so the new row matches the
            // table's column count.
            var alignedSegments = ImmutableArray.CreateBuilder<Segment>(referenceTableRow.Length);

            foreach (var segment in referenceTableRow)
            {
                var alignedCandidates = SegmentAligner.GetVerticallyAlignedSegments(segment, extraHeaderRow);

                // A candidate segment already used by an earlier column is not reused; that column
                // gets an empty segment on the candidate's row instead.
                if (alignedCandidates.Length > 0 && alignedSegments.Contains(alignedCandidates[0]) == false)
                {
                    alignedSegments.Add(alignedCandidates[0]);
                }
                else
                {
                    alignedSegments.Add(new Segment(extraHeaderRow[0].Row));
                }
            }

            return new SegmentTable.Row(alignedSegments.MoveToImmutable());
        }

        private static bool IsMuchWiderThanTable(ImmutableArray<Segment> potentialExtraHeaderRow, ImmutableArray<Segment> tableReferenceRow)
        {
            // Example: a reference row starting at column 30 rejects a candidate starting at
            // column 20, since 20 < 30 − 9 = 21.
            return potentialExtraHeaderRow[0].FirstCol < tableReferenceRow[0].FirstCol - 9
                   || potentialExtraHeaderRow.Last().LastCol > tableReferenceRow.Last().LastCol + 9;
        }

        private static bool AreAllSegmentsVerticallyAligned(ImmutableArray<Segment> reference, ImmutableArray<Segment> segments)
        {
            var alignedSegments = ImmutableArray.CreateBuilder<Segment>(segments.Length);

            foreach (var segment in segments)
            {
                var dockedSegments = SegmentAligner.GetVerticallyAlignedSegments(segment, reference);

                // A candidate with no docking column, or one that docks onto a column already
                // claimed by an earlier candidate, rejects the whole row.
                if (dockedSegments.IsEmpty || alignedSegments.Contains(dockedSegments[0]))
                {
                    return false;
                }

                alignedSegments.Add(dockedSegments[0]);
            }
            return true;
        }
    }
}
