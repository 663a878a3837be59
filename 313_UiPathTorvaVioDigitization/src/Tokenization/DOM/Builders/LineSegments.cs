/*
 * Wraps one line's horizontal segments, which LineSplitter sorts left to right, as the unit
 * ColumnBuilder consumes.
 */
using System.Collections.Immutable;
using System.Diagnostics;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM.Builders
{
    [DebuggerDisplay("{TokenizationDebug.Print(this)}")]
    internal struct LineSegments
    {
        public LineSegments(ImmutableArray<Line> lines)
        {
            Segments = lines;
        }

        public ImmutableArray<Line> Segments { get; }
    }
}
