/*
 * Reads a cell range into a DataTable. PrepareBeginExecute copies Range into a field. ExecuteAsync
 * asks the workbook for the range as a two-dimensional object array, along with a flag saying
 * whether that data has headers, and MakeDataTable builds the table from the array. The range
 * string is passed on without a check here.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Data;
using System.Threading.Tasks;

namespace UiPath.Excel.Activities
{
    [ToolboxItemFilter("Development")]
    public class ReadRange : WorkbookActivity<DataTable>
    {
        /// <summary>
        /// This is copied from Range on the workflow thread. It is read on the pool thread that
        /// ReadRangeInternal runs on.
        /// </summary>
        private string _range;

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("RangeDisplayName")]
        [LocalizedDescription("ReadRangeRangeDescription")]
        [DefaultValue("A1:A2")]
        public InArgument<string> Range { get; set; }

        [LocalizedCategory("Output")]
        [LocalizedDisplayName("DataTableDisplayName")]
        [LocalizedDescription("ReadRangeDataTableDescription")]
        public OutArgument<DataTable> DataTable { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName("AddHeadersDisplayName")]
        [LocalizedDescription("ReadRangeAddHeadersDescription")]
        public bool AddHeaders { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName("PreserveFormatDisplayName")]
        [LocalizedDescription("PreserveFormatDescription")]
        [DefaultValue(false)]
        public bool PreserveFormat { get; set; }

        public ReadRange()
        {
            // AddHeaders starts true for each new instance. WriteRange leaves its own AddHeaders
            // at false.
            AddHeaders = true;
        }

        protected override Task<DataTable> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            return Task.Run(() => ReadRangeInternal(workbook, _range, AddHeaders, PreserveFormat));
        }

        protected override void SetResult(AsyncCodeActivityContext context, DataTable result)
        {
            try {
                // An OperationCanceledException while setting the output marks the activity
                // canceled instead of faulting it.
                DataTable.Set(context, result);
            } catch (OperationCanceledException)
            {
                context.MarkCanceled();
            }
        }

        internal static DataTable ReadRangeInternal(Workbook workbook, string range, bool addHeaders, bool preserveFormat)
        {
            object[,] data;
            bool hasHeaders;

            // ReadRange returns the cell data and also reports whether that data has headers. The
            // flag is kept separate from the caller's AddHeaders choice.
            data = workbook.ReadRange(range, preserveFormat, out hasHeaders);

            // Dimension 0 counts rows and dimension 1 counts columns. For example, a range of 3
            // rows and 2 columns yields data[3,2], which is passed as 2 columns and 3 rows.
            return data.MakeDataTable(addHeaders, data.GetLength(1), data.GetLength(0), hasHeaders);
        }

        protected override void PrepareBeginExecute(AsyncCodeActivityContext context)
        {
            _range = Range.Get(context);
        }
    }
}
