/*
 * Arranges line groups into columns within a section. Rotation descends through section, column,
 * group, line and word, building a new immutable array at each level. The matrix is passed as the
 * state argument of CreateRange rather than being captured by the lambda.
 */
using System.Collections.Immutable;
using System.Drawing.Drawing2D;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM
{
    internal struct LineGroupSection
    {
        public readonly ImmutableArray<Column> Columns;

        public LineGroupSection(ImmutableArray<Column> columns)
        {
            // Unlike Line and LineGroup, there is no emptiness check, so an empty or default array
            // is stored as given.
            this.Columns = columns;
        }

        public LineGroupSection Rotate(Matrix matrix)
        {
            return new LineGroupSection(ImmutableArray.CreateRange(this.Columns, (s, m) => s.Rotate(m), matrix));
        }

        internal struct Column
        {
            public readonly ImmutableArray<LineGroup> LineGroups;

            public Column(ImmutableArray<LineGroup> groups)
            {
                this.LineGroups = groups;
            }

            public Column Rotate(Matrix matrix)
            {
                return new Column(ImmutableArray.CreateRange(this.LineGroups, (s, m) => s.Rotate(m), matrix));
            }
        }
    }
}
