/*
 * Groups a page's split lines, read top to bottom, into sections whose segments line up in the
 * same columns. The first line's segments seed a ColumnSet with one column per segment. Each later
 * line is offered to that set through TryAddSegments, which accepts it only when every segment
 * horizontally overlaps exactly one column and no column overlaps two of the line's segments. A
 * rejected line closes the current section and seeds a new ColumnSet. Columns are
 * LineSection.Column objects that widen their box as segments join them.
 */
using System.Collections.Immutable;
using UiPath.TorvaVio.Data.Utils;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders
{
    internal static class ColumnBuilder
    {
        /// <summary>
        /// The input must be non-empty, because segments[0] is read before the loop. Example: if
        /// the first two lines each have two aligned segments and the third has one segment
        /// spanning both columns, the third line is rejected, so the result has two sections: two
        /// columns of two lines each, then one column.
        /// </summary>
        public static ImmutableArray<LineSection> BuildColumns(ImmutableArray<LineSegments> segments)
        {
            var result = ImmutableArray.CreateBuilder<LineSection>();

            var set = new ColumnSet(segments[0].Segments);
            for (int i = 1; i < segments.Length; i++)
            {
                var currentLine = segments[i];
                if (!set.TryAddSegments(currentLine.Segments))
                {
                    result.Add(new LineSection(set.Columns));
                    set = new ColumnSet(currentLine.Segments);
                }
            }

            // The loop only flushes a set when a line is rejected, so the last open set is added
            // here.
            result.Add(new LineSection(set.Columns));
            return result.ToImmutable();
        }

        private struct ColumnSet
        {
            /// <summary>
            /// Column is a class, so TryAddSegments changes the column objects in this array even
            /// though the struct field is readonly.
            /// </summary>
            public readonly ImmutableArray<LineSection.Column> Columns;

            public ColumnSet(ImmutableArray<Line> lineSegments)
            {
                Columns = ImmutableArray.CreateRange(lineSegments, s => new LineSection.Column(s));
            }

            /// <summary>
            /// All three checks run before anything is added, so a rejected line leaves the columns
            /// unchanged. An accepted line may have fewer segments than there are columns; columns
            /// with no match simply get nothing from that line.
            /// </summary>
            public bool TryAddSegments(ImmutableArray<Line> segments)
            {
                if (AnySegmentOverlapsMultipleColumns(segments))
                {
                    return false;
                }

                if (AnyColumnOverlapsMultipleSegments(segments))
                {
                    return false;
                }

                if (!EverySegmentHasAMatchingColumn(segments))
                {
                    return false;
                }

                foreach (var segment in segments)
                {
                    // The checks above guarantee that exactly one column overlaps this segment, so
                    // the first match is the only match.
                    var column = FindMatchingColumn(segment);
                    column.Add(segment);
                }

                return true;
            }

            private bool EverySegmentHasAMatchingColumn(ImmutableArray<Line> segments)
            {
                foreach (var segment in segments)
                {
                    var hasMatchingColumn = false;
                    foreach (var column in Columns)
                    {
                        if (column.Box.IsHorizontallyOverlapping(segment.Box))
                        {
                            hasMatchingColumn = true;
                            break;
                        }
                    }

                    if (!hasMatchingColumn)
                    {
                        return false;
                    }
                }

                return true;
            }

            private LineSection.Column FindMatchingColumn(Line segment)
            {
                foreach (var column in Columns)
                {
                    if (column.Box.IsHorizontallyOverlapping(segment.Box))
                    {
                        return column;
                    }
                }

                // Reached only if a segment overlaps no column, which
                // EverySegmentHasAMatchingColumn has already ruled out before this is called.
                throw new System.InvalidOperationException("At least one column should be found");
            }

            /// <summary>
            /// Returns true at the first column found overlapping a second segment of the same
            /// line.
            /// </summary>
            private bool AnyColumnOverlapsMultipleSegments(ImmutableArray<Line> segments)
            {
                foreach (var column in Columns)
                {
                    int segmentCount = 0;
                    foreach (var segment in segments)
                    {
                        if (column.Box.IsHorizontallyOverlapping(segment.Box))
                        {
                            segmentCount++;
                            if (segmentCount > 1)
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// Returns true at the first segment found overlapping a second column, for example a
            /// heading that spans two columns.
            /// </summary>
            private bool AnySegmentOverlapsMultipleColumns(ImmutableArray<Line> segments)
            {
                foreach (var segment in segments)
                {
                    int columnCount = 0;
                    foreach (var column in Columns)
                    {
                        if (column.Box.IsHorizontallyOverlapping(segment.Box))
                        {
                            columnCount++;
                            if (columnCount > 1)
                            {
                                return true;
                            }
                        }
                    }
                }

                return false;
            }
        }
    }
}
