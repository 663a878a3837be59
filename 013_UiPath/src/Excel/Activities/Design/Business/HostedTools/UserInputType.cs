/*
 * Lists kinds of user input, with DynamicSheet variants paired to the Cell, Range, PivotTable and
 * Chart members.
 */
namespace UiPath.Excel.Activities.Design.Business.HostedTools
{
    internal enum UserInputType
    {
        Sheet,
        Cell,
        Range,
        PivotTable,
        Table,
        CurrentRowColumnName,
        CurrentRowColumnIndex,
        DynamicSheetCell,
        DynamicSheetRange,
        DynamicSheetPivotTable,
        Chart,
        DynamicSheetChart,
    }
}
