using System;

namespace UiPath.Excel
{
    /// <summary>
    /// Represents a named cell within an Excel sheet
    /// </summary>
    public class ExcelNamedItem
    {
        /// <summary>
        /// Gets the name of the named item representing a cell
        /// </summary>
        public string Name { get; set; }

        // Populated only if named item is defined as an expression
        /// <summary>
        /// Optionally get the Name value as a string representing an Excel formula
        /// </summary>
        public string NameExpr { get; set; }

        /// <summary>
        /// Gets the name of the sheet within which this named cell defined
        /// </summary>
        public string Sheet { get; set; }

        // Populated only if named item is defined as an expression
        /// <summary>
        /// Optionally get the Sheet value as a string representing an Excel formula
        /// </summary>
        public string SheetExpr { get; set; }

        /// <summary>
        /// Gets or sets the address of the named item
        /// </summary>
        public string Address { get; set; }

        // Populated only if named item is defined as an expression
        /// <summary>
        /// Optionally get the Address value as a string representing an Excel formula
        /// </summary>
        public string AddressExpr { get; set; }

        // Populated only if named item is defined as an by index
        /// <summary>
        /// Gets the column index. Populated only if named item is defined as an by index
        /// </summary>
        public int Index { get; set; }

        // Populated only if named item is defined as an expression
        /// <summary>
        /// Optionally get the Index value as a string representing an Excel formula
        /// </summary>
        public string IndexExpr { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="ExcelNamedItemType"/>
        /// of this named item
        /// </summary>
        public ExcelNamedItemType Type { get; set; }

        /// <summary>
        /// Check if the named item represents a single cell
        /// </summary>
        public bool IsSingleCell()
        {
            // An uninitialized item is neither single-cell nor multi-cell, so the guard keeps
            // IsMultiCell from reporting it as a range.
            if (Type == ExcelNamedItemType.Unknown) return false;

            // Column-index and column-name items count as single cells here. Every initialized
            // type not listed is treated as multi-cell.
            return Type == ExcelNamedItemType.Cell ||
                   Type == ExcelNamedItemType.ColumnIndex ||
                   Type == ExcelNamedItemType.ColumnName ||
                   Type == ExcelNamedItemType.DynamicSheetCell ||
                   Type == ExcelNamedItemType.SelectedCell;
        }

        /// <summary>
        /// Check if the named item represents a range of cells
        /// </summary>
        public bool IsMultiCell()
        {
            // Without this guard, an uninitialized (Unknown) item would fall through to !IsSingleCell() and be
            // reported as a range.
            if (Type == ExcelNamedItemType.Unknown) return false;

            return !IsSingleCell();
        }

        /// <summary>
        /// Some ExcelNamedItem types have sub-properties - e.g. DynamicSheetCell has a SubPropertyName = CellAddress
        /// </summary>
        public string SubPropertyName { get; set; }

        /// <summary>
        /// Indicates if the sub-property is of another named item type. E.g. DynamicSheetCell.SubPropertyName can be
        /// SelectedCell
        /// </summary>
        public ExcelNamedItemType? SubPropertyOfType { get; set; }

    }
}
