namespace UiPath.Excel;

/// <summary>
/// Comments name the object each range type stands for.
/// </summary>
public enum ExcelRangeType
{
    Range,        // Excel.Range
    Table,        // Excel.ListObject
    PivotTable,   // Excel.PivotTable
    Sheet,        // Excel.WorkSheet
    DataTable,    // System.Data.DataTable
    NamedRange,   // Excel.Name
    TableColumn,  // a column of an Excel.ListObject
    EntireColumn, // whole sheet columns
    Row           // one row of a range
}
