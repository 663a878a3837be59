namespace UiPath.Excel;

/// <summary>
/// Contains list of object in Excel.
/// This is only a partial list.
/// </summary>
public enum ExcelNamedItemType
{
    /// <summary>
    /// Unknown is 0 and serves as the default when the item type is not resolved.
    /// </summary>
    Unknown,
    Sheet,
    SelectedSheet,
    Cell,
    SelectedCell,
    Range,
    SelectedRange,
    Table,
    PivotTable,
    ColumnName,
    ColumnIndex,
    /// <summary>
    /// DynamicSheet members refer to items whose sheet is chosen at run time.
    /// </summary>
    DynamicSheetCell,
    DynamicSheetRange,
    DynamicSheetPivotTable,
    Chart,
    DynamicSheetChart,
    SubProperty,
    RefreshAllPivotTables,
    NamedRange
}
