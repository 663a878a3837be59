/*
 * Describes a read range: its sheet, its address, its row and column bounds and counts, and its
 * visibility. An internal set of visible row addresses lets hidden rows be skipped. Clone copies
 * every property into a new instance.
 */
using System.Collections.Generic;
using UiPath.Excel.Helpers;

namespace UiPath.Excel
{
    public class ExcelMetadata
    {
        public string Worksheet { get; set; }
        public string Address { get; set; }
        /// <summary>
        /// The four bounds start at -1 so callers can tell a bound that was never set apart from a
        /// real index.
        /// </summary>
        public int ColumnStart { get; set; } = -1;
        public int ColumnEnd { get; set; } = -1;
        public int RowStart { get; set; } = -1;
        public int RowEnd { get; set; } = -1;
        public bool IsWholeRange { get; set; }
        public int NumberOfColumns { get; set; }
        public int NumberOfRows { get; set; }
        public bool IsVisible { get; set; }

        internal IEnumerable<AbsoluteRowRangeAddress> VisibleRowIds { get; set; }

        /// <summary>
        /// The copy is shallow: VisibleRowIds points at the same enumerable as the source, while
        /// all other members are values or strings.
        /// </summary>
        public ExcelMetadata Clone()
        {
            return new ExcelMetadata()
            {
                Worksheet = this.Worksheet,
                Address = this.Address,
                ColumnStart = this.ColumnStart,
                ColumnEnd = this.ColumnEnd,
                RowStart = this.RowStart,
                RowEnd = this.RowEnd,
                IsWholeRange = this.IsWholeRange,
                NumberOfColumns = this.NumberOfColumns,
                NumberOfRows = this.NumberOfRows,
                IsVisible = this.IsVisible,
                VisibleRowIds = this.VisibleRowIds
            };
        }
    }
}
