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
    /// Writes text in the specified Excel cell.
    /// </summary>
#if NETFRAMEWORK
    [Designer(typeof(ExcelWriteCellDesigner))]
#endif
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelWriteCell : ExcelInteropActivity<bool>
    {
        [LocalizedCategory(nameof(Resources.Destination))]
        [LocalizedDisplayName(nameof(Resources.RangeDisplayName))]
        [LocalizedDescription(nameof(Resources.CellOrRangeDescription))]
        [RequiredArgument]
        public InArgument<string> Cell { get; set; }

        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.ValueDisplayName))]
        [LocalizedDescription(nameof(Resources.ValueDescription))]
        [RequiredArgument]
        public InArgument<string> Text { get; set; }

        [RequiredArgument]
        [LocalizedCategory(nameof(Resources.Destination))]
        [LocalizedDisplayName(nameof(Resources.SheetNameDisplayName))]
        public new InArgument<string> SheetName { get => base.SheetName; set => base.SheetName = value; }

        public ExcelWriteCell()
        {
            Cell = new InArgument<string>("A1");
            SheetName = new InArgument<string>(DefaultSheetName);
            CreateNew = true;
        }

        protected override Task<bool> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var cell = Cell.Get(context);
            var text = Text.Get(context);
            return Task.Run(() =>
            {
                workbook.WriteCell(cell, text);
                return true;
            });
        }

        protected override void SetResult(AsyncCodeActivityContext context, bool result)
        {
        }
    }
}
