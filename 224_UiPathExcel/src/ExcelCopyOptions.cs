using System;

namespace UiPath.Excel
{
    /// <summary>
    /// Options when copying a cell (or any range cell) from one
    /// Excel workbook to another
    /// </summary>
    [Flags]
    public enum ExcelCopyOptions
    {
        /// <summary>
        /// Copy nothing
        /// </summary>
        None = 0,
        /// <summary>
        /// Value of the cell
        /// </summary>
        Value = 1,
        /// <summary>
        /// Formula for the cell, can contain the value
        /// </summary>
        Formula = 2,
        /// <summary>
        /// NumberFormat (format of the number) of the cell, could include the value of the cell
        /// </summary>
        NumberFormat = 4,
        /// <summary>
        /// Cell format, including cell height, width, fonts, alignment
        /// </summary>
        CellFormat = 8,
        /// <summary>
        /// All of the above
        /// </summary>
        All = 15
    }
}
