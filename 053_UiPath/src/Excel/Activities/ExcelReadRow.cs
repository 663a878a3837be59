using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Reads the row of the scope's workbook that starts at a cell, as the workbook activity ReadRow does.
    /// </summary>
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelReadRow : ExcelInteropActivity<IEnumerable<object>>
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("StartingCellDisplayName")]
        [RequiredArgument]
        public InArgument<string> StartingCell { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName("PreserveFormatDisplayName")]
        public bool PreserveFormat { get; set; }

        [LocalizedCategory("Output")]
        [LocalizedDisplayName("ResultDisplayName")]
        public OutArgument<IEnumerable<object>> Result { get; set; }

        public ExcelReadRow()
        {
            StartingCell = new InArgument<string>("A1");
            SheetName = new InArgument<string>(DefaultSheetName);
        }

        protected override Task<IEnumerable<object>> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var cell = StartingCell.Get(context);
            ReadRow.CheckParams(cell);
            return Task.Run(() => ReadRow.ReadRowInternal(workbook, cell, PreserveFormat));
        }

        protected override void SetResult(AsyncCodeActivityContext context, IEnumerable<object> result)
        {
            Result.Set(context, result);
        }
    }
}
