/*
 * Copies a source range onto a destination sheet and cell through the workbook, with CopyItems
 * choosing which parts are copied. The settings are checked twice. CacheMetadata rejects a
 * CopyItems of None when the workflow is validated. ExecuteAsync rejects blank range, sheet or
 * cell text at run time, before any Excel work is queued.
 */
using System;
using System.Activities;
using System.ComponentModel;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;

namespace UiPath.Excel.Activities
{
    /// <summary>
    /// Copy and paste a range from a workbook in another location of the same (or different) workbook
    /// </summary>
    [ToolboxItemFilter("Classic")]
    [ToolboxItemFilter("Development")]
    public class ExcelCopyPasteRange : ExcelInteropActivity<bool>
    {
        public ExcelCopyPasteRange()
        {
        }

        /// <summary>
        /// The cell range to copy
        /// </summary>
        [LocalizedCategory("Input")]
        [LocalizedDisplayName("SourceRangeDisplayName")]
        [LocalizedDescription("SourceRangeDescription")]
        [RequiredArgument]
        public InArgument<string> SourceRange { get; set; }

        /// <summary>
        /// From what part of the range to copy the items
        /// </summary>
        [LocalizedCategory("Options")]
        [LocalizedDisplayName("CopyItemsDisplayName")]
        [LocalizedDescription("CopyItemsDescription")]
        [DefaultValue(ExcelCopyOptions.All)]
        public ExcelCopyOptions CopyItems { get; set; } = ExcelCopyOptions.All;

        /// <summary>
        /// The worksheet to which to copy the range
        /// </summary>
        [LocalizedCategory("Destination")]
        [LocalizedDisplayName("DestinationSheetDisplayName")]
        [LocalizedDescription("DestinationSheetDescription")]
        [RequiredArgument]
        public InArgument<string> DestinationSheet { get; set; }

        /// <summary>
        /// the upper left corner where to paste the copied range
        /// </summary>
        [LocalizedCategory("Destination")]
        [LocalizedDisplayName("DestinationCellDisplayName")]
        [LocalizedDescription("DestinationCellDescription")]
        [RequiredArgument]
        public InArgument<string> DestinationCell { get; set; }

        /// <summary>
        /// CopyItems is a plain property rather than an argument, so its value is known at design
        /// time. A None setting can therefore be reported as a validation error before the workflow
        /// ever runs.
        /// </summary>
        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            if (CopyItems == ExcelCopyOptions.None)
            {
                metadata.AddValidationError(UiPath_Excel_Activities.NothingToCopyError);
            }
        }

        /// <summary>
        /// The three inputs are checked in the order source, sheet, cell, and only the first blank
        /// one is reported. IsNullOrWhiteSpace means text such as "  " fails here too. Each failure
        /// throws ArgumentNullException carrying a localized name, synchronously, before the task
        /// starts.
        /// </summary>
        protected override Task<bool> ExecuteAsync(AsyncCodeActivityContext context, Workbook workbook)
        {
            var sourceRange = SourceRange.Get(context);
            var destinationSheet = DestinationSheet.Get(context);
            var destinationCell = DestinationCell.Get(context);

            if (string.IsNullOrWhiteSpace(sourceRange))
            {
                throw new ArgumentNullException(UiPath_Excel_Activities.SourceRange);
            }

            if (string.IsNullOrWhiteSpace(destinationSheet))
            {
                throw new ArgumentNullException(UiPath_Excel_Activities.DestinationSheetName);
            }

            if (string.IsNullOrWhiteSpace(destinationCell))
            {
                throw new ArgumentNullException(UiPath_Excel_Activities.DestinationCell);
            }

            // The copy runs on a thread-pool thread and reads CopyItems from the property at that
            // moment; returning true just signals completion.
            return Task.Run(() =>
            {
                workbook.CopyPasteRange(sourceRange, destinationSheet, destinationCell, CopyItems);
                return true;
            });
        }

        /// <summary>
        /// Empty because there is no output to set, so the true result is discarded.
        /// </summary>
        protected override void SetResult(AsyncCodeActivityContext context, bool result)
        {
        }
    }
}
