using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Reads the value of a cell of the scope's workbook, as the workbook activity ReadCell does.
    /// </summary>
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelReadCell : ExcelInteropActivity<object>
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("CellDisplayName")]
        [RequiredArgument]
        public InArgument<string> Cell { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName("PreserveFormatDisplayName")]
        public bool PreserveFormat { get; set; }

        [LocalizedCategory("Output")]
        [LocalizedDisplayName("ResultDisplayName")]
        public OutArgument<object> Result { get; set; }

        public ExcelReadCell()
        {
            Cell = new InArgument<string>("A1");
            SheetName = new InArgument<string>(DefaultSheetName);
        }

        protected override Task<object> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var cell = Cell.Get(context);
            ReadCell.CheckParams(cell);
            return Task.Run(() => ReadCell.ReadCellInternal(workbook, cell, PreserveFormat));
        }

        protected override void SetResult(AsyncCodeActivityContext context, object result)
        {
            Result.Set(context, result);
        }
    }
}
