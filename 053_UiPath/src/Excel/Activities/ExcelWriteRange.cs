using System;
using System.Activities;
using System.ComponentModel;
using System.Data;
using System.Threading.Tasks;
using UiPath.Excel.Activities.API;
using UiPath.Excel.Activities.Business;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;
using UiPath.Shared.Activities;
using static UiPath.Excel.Activities.API.WorkbookExtensions;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Writes data into a specified Microsoft Excel cell range.
    /// </summary>
#if NETFRAMEWORK
    [Designer(typeof(ExcelWriteRangeDesigner))]
#endif

    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelWriteRange : ExcelInteropActivity<bool>
    {
        [LocalizedCategory(nameof(Resources.Destination))]
        [LocalizedDisplayName(nameof(Resources.StartingCellDisplayName))]
        public InArgument<string> StartingCell { get; set; }

        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.DataTableDisplayName))]
        [RequiredArgument]
        public InArgument<DataTable> DataTable { get; set; }

        [LocalizedCategory(nameof(Resources.Options))]
        [LocalizedDisplayName(nameof(Resources.AddHeadersDisplayName))]
        public bool AddHeaders { get; set; }

        [RequiredArgument]
        [LocalizedCategory(nameof(Resources.Destination))]
        [LocalizedDisplayName(nameof(Resources.SheetNameDisplayName))]
        public new InArgument<string> SheetName { get => base.SheetName; set => base.SheetName = value; }

        public ExcelWriteRange()
        {
            StartingCell = new InArgument<string>("A1");
            SheetName = new InArgument<string>(DefaultSheetName);
            CreateNew = true;
        }

        protected override Task<bool> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var dataTable = DataTable.Get(context);
            var startingCell = StartingCell.Get(context);
            // if startingCell is empty string, assign default value "A1"
            if (String.IsNullOrEmpty(startingCell)) startingCell = "A1";
            return Task.Run(() =>
                {
                    workbook.WriteRange(startingCell, dataTable, AddHeaders);
                    return true;
                });
        }

        protected override void SetResult(AsyncCodeActivityContext context, bool result)
        {
        }
    }
}
