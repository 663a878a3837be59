using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Gives the names of the sheets of the scope's workbook, in the workbook's order.
    /// </summary>
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelGetWorkbookSheets : ExcelInteropActivity<List<string>>
    {
        [LocalizedCategory("Output")]
        [LocalizedDisplayName("SheetsDisplayName")]
        public OutArgument<List<string>> Sheets { get; set; }

        protected override Task<List<string>> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            return Task.Run(() => workbook.GetSheets().ToList());
        }

        protected override void SetResult(AsyncCodeActivityContext context, List<string> result)
        {
            Sheets.Set(context, result);
        }
    }
}
