using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Filter a column of a given table by the given values
    /// </summary>
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelFilterTable : ExcelInteropActivity<bool>
    {
        /// <summary>
        /// The name of the table to filter
        /// </summary>
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("TableNameDisplayName")]
        [RequiredArgument]
        public InArgument<string> TableName { get; set; }

        /// <summary>
        /// The name of the column to filter
        /// </summary>
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("ColumnNameDisplayName")]
        [RequiredArgument]
        public InArgument<string> ColumnName { get; set; }

        /// <summary>
        /// The values by which to filter the column
        /// </summary>
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("FilterOptionsDisplayName")]
        public InArgument<string[]> FilterOptions { get; set; }

        /// <summary>
        /// The column name is passed where a column is expected; FilterOptions may be null, as it
        /// is not a required argument.
        /// </summary>
        protected override Task<bool> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var table = TableName.Get(context);
            var filterOption = FilterOptions.Get(context);
            var columnIndex = ColumnName.Get(context);

            return Task.Run(() =>
            {
                // Argument order differs from the read order above: table, column, then values.
                workbook.FilterTable(table, columnIndex, filterOption);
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
