using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Refreshes a pivot table of the scope's sheet, or every pivot table of the workbook.
    /// </summary>
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelRefreshPivotTable : ExcelInteropActivity<bool>
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("TableNameDisplayName")]
        [LocalizedDescription("PivotTableNameDescription")]
        public InArgument<string> PivotTableName { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName("RefreshAllPivotTables")]
        public bool RefreshAllPivotTables { get; set; }

        public ExcelRefreshPivotTable()
        {
            SheetName = new InArgument<string>(DefaultSheetName);
        }

        protected override Task<bool> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var pivotTableName = PivotTableName?.Get(context);
            return Task.Run(() =>
            {
                workbook.RefreshPivotTable(pivotTableName, RefreshAllPivotTables);
                return true;
            });
        }

        protected override void SetResult(AsyncCodeActivityContext context, bool result)
        {
        }
    }
}
