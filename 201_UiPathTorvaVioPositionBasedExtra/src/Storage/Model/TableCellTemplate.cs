/*
 * Position of one table cell within a table template: row and column indices plus a non-empty box.
 * Both indices must pass Check.Positive, and TableTemplate derives its row count from them.
 */
using System.Diagnostics;
using UiPath.DocumentProcessing.Contracts;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.Storage.Model
{
    [DebuggerDisplay("{Row} {Column} {Box}")]
    internal class TableCellTemplate
    {
        public int Row { get; }
        public int Column { get; }
        public Box Box { get; }

        public TableCellTemplate(int row, int column, Box box)
        {
            Check.Positive(row, nameof(row));
            Check.Positive(column, nameof(column));
            Check.Condition(!box.IsEmpty, "don't create empty cells");
            Row = row;
            Column = column;
            Box = box;
        }
    }
}
