/*
 * Writes a DataTable into a sheet, starting at a given cell. PrepareBeginExecute copies the table
 * and the starting cell into fields. WriteRangeInternal replaces a missing starting cell with A1
 * and passes the table and AddHeaders to the workbook on a thread-pool task. Nothing is output.
 */
using System.Activities;
using System.ComponentModel;
using System.Data;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;

namespace UiPath.Excel.Activities
{
    [ToolboxItemFilter("Development")]
    public class WriteRange : WorkbookActivity<bool>
    {
        /// <summary>
        /// The clone copies only this reference, so the write uses the same DataTable instance the
        /// workflow holds.
        /// </summary>
        private DataTable _dataTable;
        private string _startingCell;

        [LocalizedCategory("Destination")]
        [LocalizedDisplayName("StartingCellDisplayName")]
        [DefaultValue("A1")]
        public InArgument<string> StartingCell { get; set; }

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("DataTableDisplayName")]
        [RequiredArgument]
        public InArgument<DataTable> DataTable { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName("AddHeadersDisplayName")]
        public bool AddHeaders { get; set; }

        /// <summary>
        /// This redeclaration only moves SheetName to the Destination category. Its value still
        /// lives in the base property.
        /// </summary>
        [LocalizedCategory("Destination")]
        [LocalizedDisplayName("SheetNameDisplayName")]
        [RequiredArgument]
        [DefaultValue("Sheet1")]
        public new InArgument<string> SheetName { get => base.SheetName; set => base.SheetName = value; }

        public WriteRange()
        {
            CreateNew = true;
        }

        protected override Task<bool> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            return Task.Run(() =>
            {
                WriteRangeInternal(workbook, _dataTable, _startingCell, AddHeaders);
                return true;
            });
        }

        protected override void SetResult(AsyncCodeActivityContext context, bool result)
        {
        }

        internal static void WriteRangeInternal(Workbook workbook, DataTable table, string startingCell, bool addHeaders)
        {
            // A null or empty start falls back to A1, matching the DefaultValue attribute. For
            // example, a StartingCell that evaluates to an empty string writes the table from A1.
            if (string.IsNullOrEmpty(startingCell))
            {
                startingCell = "A1";
            }

            workbook.WriteRange(startingCell, table, addHeaders);
        }

        /// <summary>
        /// Both values are taken from the context here because the write itself runs off the
        /// workflow thread.
        /// </summary>
        protected override void PrepareBeginExecute(AsyncCodeActivityContext context)
        {
            _dataTable = DataTable.Get(context);
            _startingCell = StartingCell.Get(context);
        }
    }
}
