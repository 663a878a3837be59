/*
 * Declares auto-fitting for a range, a table, a pivot table or a sheet, with two flags choosing
 * columns, rows or both.
 */
namespace UiPath.Excel.Contract;

public interface IAutoFitOperations
{
    void AutoFitRange(string range, bool columns, bool rows);
    void AutoFitTable(string tableName, bool columns, bool rows);
    void AutoFitPivotTable(string tableName, bool columns, bool rows);
    void AutoFitSheet(string sheetName, bool columns, bool rows);
}
