/*
 * Reads the values of a column, starting at a given cell, as an IEnumerable<object>. The starting
 * cell is copied into a field, checked for null or empty, and passed to ReadEntireColumn on a
 * thread-pool task together with PreserveFormat. SetResult writes the sequence to Result. If
 * setting it throws OperationCanceledException, the activity is marked canceled instead of
 * failing.
 */
using System;
using System.Activities;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;

namespace UiPath.Excel.Activities
{
    [ToolboxItemFilter("Development")]
    public class ReadColumn : WorkbookActivity<IEnumerable<object>>
    {
        /// <summary>
        /// This is filled from StartingCell on the workflow thread in PrepareBeginExecute. It is
        /// read off that thread by ExecuteAsync.
        /// </summary>
        private string _cell;

        [LocalizedCategory("Input")]
        [LocalizedDisplayName("StartingCellDisplayName")]
        [LocalizedDescription("ReadColumnStartingCellDescription")]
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
        [LocalizedDescription("ReadColumnResultDescription")]
        public OutArgument<IEnumerable<object>> Result { get; set; }

        protected override Task<IEnumerable<object>> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            // A failure here throws inside the base class's continuation, so it reaches the
            // workflow through EndExecute.
            CheckParams(_cell);

            return Task.Run(() => ReadColumnInternal(workbook, _cell, PreserveFormat));
        }

        protected override void SetResult(AsyncCodeActivityContext context, IEnumerable<object> result)
        {
            try
            {
                Result.Set(context, result);
            }
            catch (OperationCanceledException)
            {
                // This turns a cancellation that arrives while the output is being set into a
                // canceled activity, not a fault.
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
        /// Result never receives null. A null from ReadEntireColumn becomes a one-element list
        /// holding null, so a caller sees a count of 1, not a missing sequence.
        /// </summary>
        internal static IEnumerable<object> ReadColumnInternal(Workbook workbook, string cell, bool preserveFormat)
        {
            var result = workbook.ReadEntireColumn(cell, preserveFormat);
            if (result != null)
            {
                return result;
            }

            // Here result is null, so this is the list [null].
            return new List<object> { result };
        }

        protected override void PrepareBeginExecute(AsyncCodeActivityContext context)
        {
            _cell = StartingCell.Get(context);
        }
    }
}
