using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Finds the cell of a range of the scope's sheet that holds a value, and gives its address (null when no
    /// cell holds it).
    /// </summary>
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelLookUpRange : ExcelInteropActivity<string>
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("RangeDisplayName")]
        [RequiredArgument]
        public InArgument<string> Range { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("Value")]
        [RequiredArgument]
        public InArgument<string> Value { get; set; }

        [LocalizedCategory("Output")]
        [LocalizedDisplayName("ResultDisplayName")]
        [LocalizedDescription("ResultLookupDescription")]
        public OutArgument<string> Result { get; set; }

        public ExcelLookUpRange()
        {
            SheetName = new InArgument<string>(DefaultSheetName);
        }

        protected override Task<string> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var range = Range.Get(context);
            var value = Value.Get(context);
            return Task.Run(() => workbook.LookupRange(range, value));
        }

        protected override void SetResult(AsyncCodeActivityContext context, string result)
        {
            Result.Set(context, result);
        }
    }
}
