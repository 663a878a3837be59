using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Inserts a named column into a table of the scope's workbook, at a position of the table's columns
    /// (after the last one when no position is given).
    /// </summary>
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelInsertColumn : ExcelInteropActivity<bool>
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("TableNameDisplayName")]
        [RequiredArgument]
        public InArgument<string> TableName { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("ColumnNameDisplayName")]
        [RequiredArgument]
        public InArgument<string> ColumnName { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("PositionDisplayName")]
        public InArgument<int?> Position { get; set; }

        public ExcelInsertColumn()
        {
            SheetName = new InArgument<string>(DefaultSheetName);
        }

        protected override Task<bool> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var tableName = TableName.Get(context);
            var columnName = ColumnName.Get(context);
            var position = Position?.Get(context);
            return Task.Run(() =>
            {
                workbook.InsertColumn(tableName, columnName, position);
                return true;
            });
        }

        protected override void SetResult(AsyncCodeActivityContext context, bool result)
        {
        }
    }
}
