/*
 * Declares queries on worksheet ranges: emptiness, table membership, row visibility, header rows,
 * the first and last row or column holding data, cell types and value counts. Most take a
 * worksheet name with an address, but IsRangeEmpty and CountValuesInRange take an address alone.
 * The first/last row query returns a named tuple and takes a giveUpAfterRows limit, an offset for
 * each end, a visible-only switch and a LastRowConfiguration.
 */
namespace UiPath.Excel.Contract;

public interface IRangeOperations
{
    bool IsRangeEmpty(string rangeAddress);
    bool IsRangeTable(string worksheet, string rangeAddress, out string tableName);
    bool IsRangeRowVisible(string workSheet, string singleRowAddress);
    (int firstVisible, int lastVisible) GetFirstLastRowIndex(string worksheet, string singleColumnAddress, int giveUpAfterRows, int firstRowOffset, int lastRowOffset, bool visibleOnly, LastRowConfiguration lastRowConfig);
    string FindHeaderRowAddress(string worksheet, string singleRowAddress);
    string FindHeaderRowAddressFromSingleCell(string worksheet, string targetCellAdress, out string writeAddress);
    string FindTableHeaderRowAddressFromSingleCell(string worksheet, string targetCellAdress, out string writeAddress);
    int FindColumnIndexWithDataFromRow(string worksheet, int rowNumber);
    int FindLastColumnIndexWithDataFromRow(string worksheet, int rowNumber);
    int FindRowIndexWithDataFromColumn(string worksheet, int columnIndex);
    int FindLastRowIndexWithDataFromColumn(string worksheet, int columnIndex);
    (string columnName, int rowNumber) FindUsedRangeExtendedBottomRightMargins(string worksheet);
    CellTypeWrapper[][] GetCellTypes(string sheetName, string firstCell, int rows, int columns);
    bool IsRangeInsideTable(string worksheet, string rangeAddress, out bool isOnHeader);
    long CountValuesInRange(string rangeAddress);
}
