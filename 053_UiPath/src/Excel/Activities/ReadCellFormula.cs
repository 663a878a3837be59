/*
 * Reads the formula text of one cell. PrepareBeginExecute copies the Cell argument into a field
 * before the base class clones the activity. ExecuteAsync then validates the address and reads the
 * formula on a thread-pool task, and SetResult writes the string to Result.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;

namespace UiPath.Excel.Activities
{
    [ToolboxItemFilter("Development")]
    public class ReadCellFormula : WorkbookActivity<string>
    {
        /// <summary>
        /// This holds the cell address for one run. It is filled on the workflow thread and read
        /// later by ExecuteAsync, off that thread.
        /// </summary>
        private string _cell;

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("CellDisplayName")]
        [RequiredArgument]
        [DefaultValue("A1")]
        public InArgument<string> Cell { get; set; }

        [LocalizedCategory("Output")]
        [LocalizedDisplayName("ResultDisplayName")]
        public OutArgument<string> Result { get; set; }

        protected override Task<string> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            // The base class calls ExecuteAsync inside its continuation. An empty cell therefore
            // surfaces as a faulted task and is rethrown by EndExecute, not as a synchronous throw
            // from BeginExecute.
            CheckParams(_cell);

            return Task.Run(() => ReadCellFormulaInternal(workbook, _cell));
        }

        protected override void SetResult(AsyncCodeActivityContext context, string result)
        {
            Result.Set(context, result);
        }

        internal static void CheckParams(string cell)
        {
            if (string.IsNullOrEmpty(cell))
            {
                throw new ArgumentException(string.Format(Excel.Activities.Properties.UiPath_Excel_Activities.CellArgumentInvalid, Excel.Activities.Properties.UiPath_Excel_Activities.Cell));
            }
        }

        internal static string ReadCellFormulaInternal(Workbook workbook, string cell)
        {
            return workbook.ReadCellFormula(cell);
        }

        /// <summary>
        /// This is the only place the Cell argument is read from the context.
        /// </summary>
        protected override void PrepareBeginExecute(AsyncCodeActivityContext context)
        {
            _cell = Cell.Get(context);
        }
    }
}
