using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;


namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Delete a specified column from a table by the column name
    /// </summary>
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelDeleteColumn : ExcelInteropActivity<bool>
    {
        /// <summary>
        /// The sheet starts at the default name so the activity runs without the user picking a
        /// sheet.
        /// </summary>
        public ExcelDeleteColumn()
        {
            SheetName = new InArgument<string>(DefaultSheetName);
        }

        /// <summary>
        /// The name of the table containing the column
        /// </summary>
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("TableNameDisplayName")]
        [RequiredArgument]
        public InArgument<string> TableName { get; set; }

        /// <summary>
        /// The name of the column to delete
        /// </summary>
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("ColumnNameDisplayName")]
        [RequiredArgument]
        public InArgument<string> ColumnName { get; set; }


        /// <summary>
        /// Table and column names go to DeleteColumn unchecked; an empty name fails inside that
        /// call.
        /// </summary>
        protected override Task<bool> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var table = TableName.Get(context);
            var column = ColumnName.Get(context);

            return Task.Run(() =>
            {
                workbook.DeleteColumn(table, column);
                return true;
            });
        }

        /// <summary>
        /// No output; the bool result is ignored.
        /// </summary>
        protected override void SetResult(AsyncCodeActivityContext context, bool result)
        {
        }
    }
}
