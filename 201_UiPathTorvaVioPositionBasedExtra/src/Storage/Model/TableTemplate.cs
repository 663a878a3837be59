/*
 * Describes a table field: its id, one header per column and the cell boxes. The constructor
 * derives the column count from the headers and the row count from the cells, and checks each
 * cell's column against the header count.
 */
using System.Collections.Immutable;
using System.Diagnostics;
using Newtonsoft.Json;
using UiPath.TorvaVio.Utils;

namespace UiPath.TorvaVio.PositionBasedExtraction.Storage.Model
{
    [DebuggerDisplay("{FieldId} {Headers.Length} Columns {Cells.Length} Cells")]
    internal class TableTemplate
    {
        public string FieldId { get; }
        public ImmutableArray<TableHeaderTemplate> Headers { get; }
        public ImmutableArray<TableCellTemplate> Cells { get; }
        
        /// <summary>
        /// Derived in the constructor, so it is left out of JSON.
        /// </summary>
        [JsonIgnore]
        public int RowCount { get; }
        [JsonIgnore]
        public int ColumnCount { get; }

        public TableTemplate(
            string fieldId,
            ImmutableArray<TableHeaderTemplate> headers,
            ImmutableArray<TableCellTemplate> cells)
        {
            Check.NotEmpty(fieldId, nameof(fieldId));
            headers = headers.DefaultToEmpty();
            cells = cells.DefaultToEmpty();

            ColumnCount = headers.Length;
            RowCount = 0;
            foreach (var cell in cells)
            {
                Check.Condition(cell.Column < headers.Length, "cell column index must be less than the number of columns");
                // Keeps one more than the largest row seen: cells in rows 1 and 3 give 4, and no
                // cells give 0.
                RowCount = cell.Row >= RowCount ? cell.Row + 1 : RowCount;
            }

            FieldId = fieldId;
            Headers = headers;
            Cells = cells;
        }
    }
}
