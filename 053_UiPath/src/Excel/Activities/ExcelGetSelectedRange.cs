/*
 * Reports the address of the current selection, in the workbook of an enclosing Excel scope, as a
 * string output. A constraint limits placement to ExcelApplicationScope or ExcelApplicationCard
 * parents. ExecuteAsync reads the selection, then defers writing the output to a callback that
 * runs with the completion context.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;
using static UiPath.Excel.Activities.API.WorkbookExtensions;


namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Returns the selected range in Excel as string
    /// </summary>
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelGetSelectedRange : AsyncTaskCodeActivity
    {

        /// <summary>
        /// The selected range in an excel worksheet
        /// </summary>
        [LocalizedCategory("Output")]
        [LocalizedDisplayName("RangeDisplayName")]
        [LocalizedDescription("SelectedRangeDescription")]
        public OutArgument<string> Range { get; set; }

        public ExcelGetSelectedRange()
        {
            // Parents are matched by type name. The message names both allowed types, so the
            // designer shows where to move the activity.
            Constraints.Add(ActivityConstraints.GetCheckParentConstraint<ExcelGetSelectedRange>(
                new[] { typeof(ExcelApplicationScope).Name, typeof(ExcelApplicationCard).Name },
                string.Format(UiPath_Excel_Activities.ValidationMessageParents, typeof(ExcelApplicationScope).Name, typeof(ExcelApplicationCard).Name)));
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            // Task.FromResult wraps a value that is already computed, so GetSelectedRange runs
            // synchronously on the calling thread and the await completes at once.
            var range = await Task.FromResult(context.DataContext.GetWorkbookApplication().GetSelectedRange());

            // The output is set inside the returned delegate because that delegate is given the
            // context that is valid when the activity ends.
            return endContext =>
            {
                Range.Set(endContext, range);
            };
        }
    }
}
