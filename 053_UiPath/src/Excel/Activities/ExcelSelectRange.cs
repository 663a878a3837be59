using System;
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
    /// Selects the specified cell range. If the cell is not specified, the activity selects the currently active cell.
    /// </summary>
#if NETFRAMEWORK
    [Designer(typeof(ExcelSelectRangeDesigner))]
#endif

    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelSelectRange : ExcelInteropActivity<bool>
    {
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.RangeDisplayName))]
        [RequiredArgument]
        public InArgument<string> Range { get; set; }

        public ExcelSelectRange()
        {
            SheetName = new InArgument<string>(DefaultSheetName);
        }

        protected override Task<bool> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var range = Range.Get(context);
            return Task.Run(() =>
            {
                workbook.SelectRange(range);
                return true;
            });
        }

        protected override void SetResult(AsyncCodeActivityContext context, bool result)
        {
        }
    }
}
