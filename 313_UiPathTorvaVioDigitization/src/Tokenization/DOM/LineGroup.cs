/*
 * Groups consecutive lines into one block that may be flagged as a heading. The struct is
 * immutable, so Rotate and WithHeading return new groups that keep the other field unchanged.
 */
using System.Collections.Immutable;
using System.Diagnostics;
using System.Drawing.Drawing2D;

using UiPath.DocumentProcessing.Contracts;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM
{
    [DebuggerDisplay("{Debug.Print(Lines)}")]
    internal struct LineGroup
    {
        public readonly ImmutableArray<Line> Lines;

        public readonly bool IsHeading;

        public LineGroup(ImmutableArray<Line> lines, bool isHeading = false)
        {
            // A default or empty array throws, so every group has at least one line.
            if (lines.IsDefaultOrEmpty)
            {
                throw new System.ArgumentException("lines array must not be empty", "lines");
            }

            this.Lines = lines;
            this.IsHeading = isHeading;
        }

        public LineGroup Rotate(Matrix matrix)
        {
            // IsHeading is carried over, and each line goes through Line.Rotate, which recomputes
            // its box.
            return new LineGroup(ImmutableArray.CreateRange(this.Lines, (s, m) => s.Rotate(m), matrix), this.IsHeading);
        }

        public LineGroup WithHeading()
        {
            return new LineGroup(this.Lines, isHeading: true);
        }
    }
}
