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
    NamedRange,
    /// <summary>
    /// The kinds that the designers' expression translator, icons and auto-complete name.
    /// </summary>
    ActiveCell,
    ActiveRange,
    CellRange,
    ChartObjectExpr,
    Column,
    ColumnHeader,
    DataTableMember,
    DefinedRangeGlobal,
    DefinedRangeSheet,
    DynamicCellRange,
    DynamicChartObject,
    DynamicPivotTableExpression,
    DynamicTable,
    DynamicWorksheetCell,
    ExcelFiller,
    ExcelPivotTable,
    ExcelTable,
    Formula,
    FormulaArray,
    Invalid,
    Not_Defined,
    PivotTableExpression,
    RangeAddress,
    RefreshPivotTablesCollection,
    RowCount,
    SelectedChart,
    SelectedColumn,
    SelectedPivotTable,
    SelectedRow,
    Shape,
    SheetCell,
    SheetOrdinary,
    SheetRange,
    SheetSpecial,
    TableField,
    TableFormula,
    TablePivot,
    TemptableColumn,
    TemptableReference,
    TopLevelObject,
    Workbook,
    Worksheet,
    WorksheetCell
}
