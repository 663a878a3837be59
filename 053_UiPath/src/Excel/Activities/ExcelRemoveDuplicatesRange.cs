using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Removes the rows of a range of the scope's sheet that repeat an earlier row.
    /// </summary>
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelRemoveDuplicatesRange : ExcelInteropActivity<bool>
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("RangeDisplayName")]
        [RequiredArgument]
        public InArgument<string> Range { get; set; }

        public ExcelRemoveDuplicatesRange()
        {
            SheetName = new InArgument<string>(DefaultSheetName);
        }

        protected override Task<bool> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var range = Range.Get(context);
            return Task.Run(() =>
            {
                workbook.RemoveDuplicatesRange(range);
                return true;
            });
        }

        protected override void SetResult(AsyncCodeActivityContext context, bool result)
        {
        }
    }
}
