using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;
using UiPath.Excel.Activities.API;
using UiPath.Excel.Activities.Business;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Sorts a specified table in an Excel file.
    /// </summary>
#if NETFRAMEWORK
    [Designer(typeof(ExcelSortTableDesigner))]
#endif

    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelSortTable : ExcelInteropActivity<bool>
    {
        /// <summary>
        /// Gets or sets the table name. This field supports only string variables and arguments.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.TableNameDisplayName))]
        [RequiredArgument]
        public InArgument<string> TableName { get; set; }

        /// <summary>
        /// Gets or sets the column name to sort by. This field supports only the string variables and arguments.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.ColumnNameDisplayName))]
        [RequiredArgument]
        public InArgument<string> ColumnName { get; set; }
        
        /// <summary>
        /// Gets or sets the sorting order.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.OrderDisplayName))]
        [RequiredArgument]
        public OrderType Order { get; set; }

        public ExcelSortTable()
        {
            SheetName = new InArgument<string>(DefaultSheetName);
        }

        protected override Task<bool> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var table = TableName.Get(context);
            var column = ColumnName.Get(context);
            return Task.Run(() =>
            {
                workbook.SortTable(table, column, Order);
                return true;
            });
        }

        protected override void SetResult(AsyncCodeActivityContext context, bool result)
        {
        }
    }
}
