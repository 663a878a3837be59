/*
 * Checks the source and fill range strings for one run, then passes them to the workbook's
 * AutoFillRange on a pool thread. The task's result is thrown away.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Auto fills a destination range based on a source range
    /// </summary>
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelAutoFillRange : ExcelInteropActivity<bool>
    {
        /// <summary>
        /// AutoFill source range input
        /// </summary>
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("SourceRangeAutoFillDisplayName")]
        [LocalizedDescription("SourceRangeAutoFillDescription")]
        [RequiredArgument]
        public InArgument<string> SourceRange { get; set; }

        /// <summary>
        /// The range to fill
        /// </summary>
        [LocalizedCategory("Destination")]
        [LocalizedDisplayName("FillRangeDisplayName")]
        [LocalizedDescription("FillRangeDescription")]
        [RequiredArgument]
        public InArgument<string> FillRange { get; set; }

        /// <summary>
        /// Both addresses are read and checked on the calling thread, so a missing one raises
        /// ArgumentNullException from this method itself rather than from the returned task.
        /// IsNullOrEmpty lets whitespace-only text through to the workbook call.
        /// </summary>
        protected override Task<bool> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var sourceRange = SourceRange.Get(context);
            var destinationRange = FillRange.Get(context);

            if (string.IsNullOrEmpty(sourceRange) || string.IsNullOrEmpty(destinationRange))
            {
                throw new ArgumentNullException(UiPath_Excel_Activities.InvalidRangeException);
            }

            return Task.Run(() =>
            {
                workbook.AutoFillRange(sourceRange, destinationRange);
                // The true value only marks completion; SetResult below ignores it.
                return true;
            });
        }

        /// <summary>
        /// Left empty because the activity has no output argument, so the completed task's value is
        /// dropped.
        /// </summary>
        protected override void SetResult(AsyncCodeActivityContext context, bool result)
        {
        }
    }
}
