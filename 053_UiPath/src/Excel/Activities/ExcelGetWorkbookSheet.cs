using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Gives the name of the sheet at an index of the scope's workbook.
    /// </summary>
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelGetWorkbookSheet : ExcelInteropActivity<string>
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("IndexDisplayName")]
        [LocalizedDescription("IndexDescription")]
        [RequiredArgument]
        public InArgument<int> Index { get; set; }

        [LocalizedCategory("Output")]
        [LocalizedDisplayName("SheetDisplayName")]
        [LocalizedDescription("SheetDescription")]
        public OutArgument<string> Sheet { get; set; }

        protected override Task<string> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var index = Index.Get(context);
            return Task.Run(() => workbook.GetWorkbookSheet(index));
        }

        protected override void SetResult(AsyncCodeActivityContext context, string result)
        {
            Sheet.Set(context, result);
        }
    }
}
