/*
 * Declares creating pivot tables from a wrapped source range, then inspecting or reshaping them.
 * After creation, each pivot table is found by its name together with its sheet name, which
 * CreatePivotTable receives as pivotTableName and destSheet.
 */
using Microsoft.Office.Interop.Excel;
using System.Collections.Generic;

namespace UiPath.Excel.Contract
{
    public interface IPivotTableOperations
    {
        void CreatePivotTable(RangeWrapper sourceRange, string destSheet, string destRange, string pivotTableName, PivotTableDescriptor descriptor);
        bool PivotTableExists(string pivotTableName, string sheetName);
        string GetDataAreaAddress(string pivotTableName, string sheetName);
        void ChangePivotTableDataSource(string pivotTableName, string pivotTableSheetName, RangeWrapper newDataSourceRange);
        void SetLayoutRowType(string pivotTableName, string sheetName, PivotTableLayoutRowType layout);
        void SetLayoutRowTypeForAllPivotTables(IEnumerable<string> sheets, PivotTableLayoutRowType layout);
    }
}
