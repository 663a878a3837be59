/*
 * Contract for pivot tables. It covers creating one from a source range, checking one exists on a
 * sheet, reading its data area address and pointing it at a new source range.
 */
namespace UiPath.Excel.Extensions
{
    public interface IPivotTableOperations
    {
        void CreatePivotTable(RangeWrapper sourceRange, string destSheet, string destRange, string pivotTableName, PivotTableDescriptor descriptor);
        bool PivotTableExists(string pivotTableName, string sheetName);
        string GetDataAreaAddress(string pivotTableName, string sheetName);
        void ChangePivotTableDataSource(string pivotTableName, string pivotTableSheetName, RangeWrapper newDataSourceRange);
    }
}
