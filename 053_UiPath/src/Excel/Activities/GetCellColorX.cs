/*
 * Reads the fill color of one cell in a modern workflow. The cell reference is read from the
 * context and validated. The color lookup then runs on a thread-pool task that observes the
 * cancellation token. The color reaches OutputColor through the returned callback, which takes a
 * resume context instead of the original one. The workbook is found through the reference's
 * parent, not through a separate argument.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Drawing;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities
{
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class GetCellColorX : ExcelBusinessActivity
    {
        [LocalizedCategory("Destination")]
        [LocalizedDisplayName("GetCellX_Cell")]
        [RequiredArgument]
        public InArgument<IReadCellRef> Cell { get; set; }

        [LocalizedCategory("Output")]
        [LocalizedDisplayName("GetCellX_ColorDisplayName")]
        [LocalizedDescription("GetCellX_ColorDescription")]
        public OutArgument<Color> OutputColor { get; set; }

        protected internal override async System.Threading.Tasks.Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, System.Threading.CancellationToken cancellationToken)
        {
            var cell = Cell.Get(context);

            // validate arguments
            CheckParams(cell);

            // define color
            Color color = default;

            // execute core
            await System.Threading.Tasks.Task.Run(() =>
            {
                // The color is written to the captured local inside the task. The callback reads
                // it only after the await has finished, so it sees the final value.
                color = GetCellColorInternal(cell);
            }, cancellationToken);

            // set result at resume
            return (AsyncCodeActivityContext resumeContext) =>
            {
                ActivityArgumentHelper.SetArgumentResult(OutputColor, resumeContext, color);
            };
        }

        /// <summary>
        /// This rejects any reference that fails IsValidExcelCellRef before any work is queued on
        /// the thread pool.
        /// </summary>
        internal static void CheckParams(IReadCellRef cell)
        {
            if (!cell.IsValidExcelCellRef())
            {
                throw new ArgumentNullException(string.Format(UiPath_Excel_Activities.CellArgumentInvalid, UiPath_Excel_Activities.Cell));
            }
        }

        /// <summary>
        /// The reference is turned into its internal form to reach its parent, which yields the
        /// Workbook. The reference's Address is then passed to GetCellColor.
        /// </summary>
        internal static Color GetCellColorInternal(IReadCellRef cell)
        {
            var internalCellRef = cell.AsInternal();
            var workbook = internalCellRef.Parent.GetWorkbook() as Workbook;
            return workbook!.GetCellColor(cell.Address!);
        }
    }
}
