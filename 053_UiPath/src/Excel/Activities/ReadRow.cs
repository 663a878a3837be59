/*
 * Reads the values of a row, starting at a given cell, as an IEnumerable<object>. The starting
 * cell is copied into a field, checked for null or empty, and passed to ReadEntireRow on a
 * thread-pool task together with PreserveFormat. SetResult writes the sequence to Result. If that
 * throws OperationCanceledException, the activity is marked canceled instead of faulting.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace UiPath.Excel.Activities
{
    [ToolboxItemFilter("Development")]
    public class ReadRow : WorkbookActivity<IEnumerable<object>>
    {
        /// <summary>
        /// This is filled from StartingCell on the workflow thread in PrepareBeginExecute. It is
        /// read on the pool thread that ExecuteAsync starts.
        /// </summary>
        private string _startingCell;

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("StartingCellDisplayName")]
        [LocalizedDescription("ReadRowStartingCellDescription")]
        [RequiredArgument]
        [DefaultValue("A1")]
        public InArgument<string> StartingCell { get; set; }

        [LocalizedCategory("Options")]
        [LocalizedDisplayName("PreserveFormatDisplayName")]
        [LocalizedDescription("PreserveFormatDescription")]
        [DefaultValue(false)]
        public bool PreserveFormat { get; set; }

        [LocalizedCategory("Output")]
        [LocalizedDisplayName("ResultDisplayName")]
        [LocalizedDescription("ReadRowResultDescription")]
        public OutArgument<IEnumerable<object>> Result { get; set; }

        protected override Task<IEnumerable<object>> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            // The base class calls this from a continuation, so an empty cell becomes a faulted
            // task that EndExecute rethrows.
            CheckParams(_startingCell);

            return Task.Run(() => ReadRowInternal(workbook, _startingCell, PreserveFormat));
        }

        protected override void SetResult(AsyncCodeActivityContext context, IEnumerable<object> result)
        {
            try
            {
                Result.Set(context, result);
            }
            catch (OperationCanceledException)
            {
                // This turns a cancellation raised while the output is set into a canceled
                // activity, not a failure.
                context.MarkCanceled();
            }
        }

        internal static void CheckParams(string cell)
        {
            if (string.IsNullOrEmpty(cell))
            {
                throw new ArgumentException(string.Format(Excel.Activities.Properties.UiPath_Excel_Activities.CellArgumentInvalid, Excel.Activities.Properties.UiPath_Excel_Activities.StartingCell));
            }
        }

        /// <summary>
        /// Result never receives null. A null from ReadEntireRow becomes a one-element list holding
        /// null, which has a count of 1.
        /// </summary>
        internal static IEnumerable<object> ReadRowInternal(Workbook workbook, string cell, bool preserveFormat)
        {
            var result = workbook.ReadEntireRow(cell, preserveFormat);
            if (result != null)
            {
                return result;
            }

            // Here result is null, so this is the list [null].
            return new List<object> { result };
        }

        protected override void PrepareBeginExecute(AsyncCodeActivityContext context)
        {
            _startingCell = StartingCell.Get(context);
        }
    }
}
