using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using System.Threading.Tasks;
using UiPath.Excel.Activities.API;
using UiPath.Excel.Activities.Business;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Sets the color of the specified range.
    /// </summary>
#if NETFRAMEWORK
    [Designer(typeof(ExcelSetRangeColorDesigner))]
#endif

    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelSetRangeColor : ExcelInteropActivity<bool>
    {
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.RangeDisplayName))]
        [RequiredArgument]
        public InArgument<string> Range { get; set; }

        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.ColorDisplayName))]
        [LocalizedDescription(nameof(Resources.ColorDescription))]
        [RequiredArgument]
        public InArgument<Color> Color { get; set; }

        public ExcelSetRangeColor()
        {
            Range = new InArgument<string>("A1:A2");
            SheetName = new InArgument<string>(DefaultSheetName);
        }

        protected override Task<bool> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var range = Range.Get(context);
            var color = Color.Get(context);
            return Task.Run(() =>
            {
                workbook.SetRangeColor(range, color);
                return true;
            });
        }

        protected override void SetResult(AsyncCodeActivityContext context, bool result)
        {
        }
    }
}
