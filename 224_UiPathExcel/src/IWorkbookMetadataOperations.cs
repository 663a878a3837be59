/*
 * Contract for workbook reads and writes that carry range metadata. It covers reading ranges as
 * text or values, single cells at row and column offsets, table metadata, lookups, emptiness and
 * visibility checks, and row bounds.
 */
using System;

namespace UiPath.Excel
{
    public interface IWorkbookMetadataOperations
    {
        /// <summary>
        /// The text and value readers take the same inputs and both return the range's metadata
        /// through the out parameter.
        /// </summary>
        string[,] ReadRangeText(string rangeAddress, bool visibleOnly, out ExcelMetadata excelMetadata);
        object[,] ReadRange(string rangeAddress, bool visibleOnly, out ExcelMetadata excelMetadata);
        CellValue<T> ReadCellWithMetadata<T>(string cellAddress, int rowOffset, int colOffset);
        CellValue<T> ReadCellValue<T>(string cellAddress, int rowOffset, int colOffset);
        ExcelTableMetadata GetTableMetadata(string tableName);
        bool TableExistsInWorkbook(string tableName);
        /// <summary>
        /// One overload takes only a range; the other also names a sheet and can create that sheet.
        /// </summary>
        void WriteCellWithOffset(string range, string data, int rowOffset);
        void WriteCellWithOffset(string sheet, string range, string data, int rowOffset, bool createSheet);
        /// <summary>
        /// Both lookups take the sought value, a sheet and range, a one-based style result index
        /// and an approximate-match switch.
        /// </summary>
        object VLookup(object value, string sheet, string range, int resultColumnIndex, bool approximateMatch);
        object HLookup(object value, string sheet, string range, int resultRowIndex, bool approximateMatch);
        ExcelMetadata GetExcelMetadataForRange(string range, string worksheet, bool clipToUsedRange = false);
        bool IsRangeEmpty(string rangeAddress);
        bool IsRangeRowVisible(string workSheet, string singleRowAddress);
        /// <summary>
        /// Returns a pair of row indexes; giveUpAfterRows bounds how far the search goes.
        /// </summary>
        Tuple<int, int> GetFirstLastRowIndex(string worksheet, string singleColumnAddress, int giveUpAfterRows, bool isRelative = false);
        void FormatTableAsRange(string tableName);
    }
}
