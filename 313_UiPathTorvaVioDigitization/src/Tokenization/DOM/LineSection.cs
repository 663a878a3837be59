/*
 * Collects lines into columns while a section is being assembled. Each Column starts with one
 * line, grows through Add and is frozen by BuildLinesArray. Box re-unions all lines on every
 * access.
 */
using System.Collections.Immutable;

using UiPath.DocumentProcessing.Contracts;

namespace UiPath.TorvaVio.Digitization.Tokenization.DOM
{
    internal struct LineSection
    {
        public readonly ImmutableArray<Column> Columns;

        public LineSection(ImmutableArray<Column> columns)
        {
            this.Columns = columns;
        }

        internal struct Column
        {
            /// <summary>
            /// Copying the struct copies only this builder reference, so lines added through any
            /// copy of a Column appear in all copies.
            /// </summary>
            private readonly ImmutableArray<Line>.Builder _lines;

            public Column(Line firstLine)
            {
                this._lines = ImmutableArray.CreateBuilder<Line>();
                this._lines.Add(firstLine);
            }

            public void Add(Line line)
            {
                this._lines.Add(line);
            }

            public Box Box => FastBoxUnion.Union(this._lines);

            public ImmutableArray<Line> BuildLinesArray() => this._lines.ToImmutable();
        }
    }
}
