using System;
using System.Activities;
using System.ComponentModel;
using System.Data;
using System.Threading.Tasks;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Reads a range of the scope's workbook into a DataTable, as the workbook activity ReadRange does.
    /// </summary>
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelReadRange : ExcelInteropActivity<DataTable>
    {
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("RangeDisplayName")]
        [RequiredArgument]
        public InArgument<string> Range { get; set; }

        [LocalizedCategory("Output")]
        [LocalizedDisplayName("DataTableDisplayName")]
        public OutArgument<DataTable> DataTable { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName("AddHeadersDisplayName")]
        [DefaultValue(true)]
        public bool AddHeaders { get; set; } = true;

        [LocalizedCategory("Options")]
        [LocalizedDisplayName("PreserveFormatDisplayName")]
        public bool PreserveFormat { get; set; }

        public ExcelReadRange()
        {
            SheetName = new InArgument<string>(DefaultSheetName);
        }

        protected override Task<DataTable> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var range = Range.Get(context);
            return Task.Run(() => ReadRange.ReadRangeInternal(workbook, range, AddHeaders, PreserveFormat));
        }

        protected override void SetResult(AsyncCodeActivityContext context, DataTable result)
        {
            DataTable.Set(context, result);
        }
    }
}
