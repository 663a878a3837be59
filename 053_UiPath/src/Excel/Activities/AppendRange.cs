/*
 * Appends the rows of a DataTable to the workbook as a workflow activity. PrepareBeginExecute
 * caches the DataTable argument in a field, and ExecuteAsync passes it to Workbook.AppendRange on
 * a background task. The bool result is always true and SetResult discards it.
 */
using System.Activities;
using System.ComponentModel;
using System.Data;
using System.Threading.Tasks;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;

namespace UiPath.Excel.Activities
{
    [ToolboxItemFilter("Development")]
    public class AppendRange : WorkbookActivity<bool>
    {
        // In designer
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.DataTableDisplayName))]
        [RequiredArgument]
        public InArgument<DataTable> DataTable { get; set; }

        // Variables
        DataTable _dataTable;

        public AppendRange()
        {
            // New instances start with CreateNew set to true.
            CreateNew = true;
        }

        protected override Task<bool> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            // The background task reads only the cached field, never the activity context.
            return Task.Run(() =>
            {
                AppendRangeInternal(workbook, _dataTable);
                return true;
            });
        }

        protected override void SetResult(AsyncCodeActivityContext context, bool result)
        {
        }

        /// <summary>
        /// This is a static wrapper that receives the workbook and table directly, without the
        /// activity context.
        /// </summary>
        internal static void AppendRangeInternal(Workbook workbook, DataTable table)
        {
            workbook.AppendRange(table);
        }

        protected override void PrepareBeginExecute(AsyncCodeActivityContext context)
        {
            _dataTable = this.DataTable.Get(context);
        }
    }
}
