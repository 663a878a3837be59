/*
 * Declares reads, writes and lookups on workbook ranges and tables. The two range reads share
 * their parameters and both return ExcelMetadata through an out parameter. ReadRangeText yields
 * text and takes optional formatting options, while ReadRange yields raw objects.
 */
namespace UiPath.Excel.Contract;

public interface IWorkbookMetadataOperations
{
    string[,] ReadRangeText(
        string rangeAddress,
        bool visibleOnly,
        bool extendSingleCell,
        ReadFormattingOptions? readFormattingOptions,
        out ExcelMetadata excelMetadata);

    object[,] ReadRange(
        string rangeAddress,
        bool visibleOnly,
        bool extendSingleCell,
        out ExcelMetadata excelMetadata);

    CellValue<T> ReadCellWithMetadata<T>(string cellAddress, int rowOffset, int colOffset);
    CellValue<T> ReadCellValue<T>(string cellAddress, int rowOffset, int colOffset);
    ExcelTableMetadata GetTableMetadata(string tableName);
    bool TableExistsInWorkbook(string tableName);

    /// <summary>
    /// The shorter overload takes no sheet, and the longer one adds a sheet name and a createSheet
    /// flag.
    /// </summary>
    void WriteCellWithOffset(string range, string data, int rowOffset);

    void WriteCellWithOffset(string sheet, string range, string data, int rowOffset,
        bool createSheet);

    /// <summary>
    /// VLookup, HLookup and Lookup return object, because a match may be any cell value; Match
    /// returns an int.
    /// </summary>
    object VLookup(object value, string sheet, string range, int resultColumnIndex, bool approximateMatch);
    object Lookup(object value, string sourceRange, string sheet, string resultRange);
    int Match(object value, string sheet, string range, int matchType);
    object HLookup(object value, string sheet, string range, int resultRowIndex, bool approximateMatch);

    ExcelMetadata GetExcelMetadataForRange(
        string range,
        string worksheet,
        bool clipToUsedRange = false,
        bool addVisibleRows = false);

    void FormatTableAsRange(string tableName);
}
