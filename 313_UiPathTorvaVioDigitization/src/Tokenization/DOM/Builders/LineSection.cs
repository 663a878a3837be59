/*
 * Holds the columns of one section. Each Column collects line segments in insertion order and
 * keeps a box that widens horizontally as segments are added; ColumnBuilder matches new segments
 * against that box.
 */
using System;
using System.Collections.Immutable;
using UiPath.DocumentProcessing.Contracts;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders
{
    internal class LineSection
    {
        public LineSection(ImmutableArray<Column> columns)
        {
            Columns = columns;
        }

        public ImmutableArray<Column> Columns { get; }

        public class Column
        {
            private readonly ImmutableArray<Line>.Builder _builder;


            public Column(Line segment)
            {
                _builder = ImmutableArray.CreateBuilder<Line>();
                _builder.Add(segment);
                // Only the horizontal extent comes from the first segment. Top and height are set
                // to extreme values, and because ComputeBox takes the Min of Top, the first added
                // segment's top replaces the initial top.
                Box = Box.CreateUnchecked(
                    double.MaxValue,
                    segment.Box.Left,
                    segment.Box.Width,
                    double.MinValue
                );
            }

            public Box Box { get; private set; }

            public void Add(Line segment)
            {
                _builder.Add(segment);
                // Example: a box spanning left 10 to right 60 plus a segment spanning 40 to 80
                // gives left 10 and width 70.
                Box = ComputeBox(segment.Box);
            }

            private Box ComputeBox(Box newSegmentBox)
            {
                double left = Math.Min(Box.Left, newSegmentBox.Left);
                double top = Math.Min(Box.Top, newSegmentBox.Top);
                double bottom = Math.Max(Box.Bottom, newSegmentBox.Bottom);

                var maxXCoord = Math.Max(Box.Left + Box.Width, newSegmentBox.Left + newSegmentBox.Width);

                return Box.CreateUnchecked(top, left, maxXCoord - left, bottom - top);
            }

            /// <summary>
            /// Returns a snapshot of the segments in the order they were added.
            /// </summary>
            public ImmutableArray<Line> BuildLinesArray() => _builder.ToImmutable();

            public override string ToString()
            {
                return $"{nameof(Column)}, Box={Box},Count={_builder.Count}";
            }
        }
    }
}
