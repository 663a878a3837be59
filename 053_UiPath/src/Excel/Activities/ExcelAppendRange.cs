/*
 * Appends the rows of a DataTable to a workbook. The table is read from the activity context and
 * captured, then AppendRange runs on a thread-pool task. The task's true result only signals
 * completion, because SetResult has no output argument to fill.
 */
using System.Activities;
using System.ComponentModel;
using System.Data;
using System.Threading.Tasks;

namespace UiPath.Excel.Activities
{
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelAppendRange : ExcelInteropActivity<bool>
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("DataTableDisplayName")]
        [RequiredArgument]
        public InArgument<DataTable> DataTable { get; set; }

        public ExcelAppendRange()
        {
            SheetName = new InArgument<string>(DefaultSheetName);
            CreateNew = true;
        }

        protected override Task<bool> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            // The table is read here, before Task.Run, so the pool thread gets the value itself
            // and never touches the activity context.
            var dt = DataTable.Get(context);

            return Task.Run(() =>
            {
                workbook.AppendRange(dt);
                return true;
            });
        }

        protected override void SetResult(AsyncCodeActivityContext context, bool result)
        {
        }
    }
}
