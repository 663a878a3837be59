/*
 * Performs a vertical lookup in an Excel range and returns the matched value through an untyped
 * output argument. ExecuteAsync reads the range and label, and works out the column index, falling
 * back to null when ColumnIndex was left unset. After CheckParams it calls VLookupInternal on a
 * worker task. That method normalizes the label to an Excel value and defaults the column to the
 * last column of the range. It then delegates to the workbook's VLookup. The result is stored in a
 * captured local and written to Value only in the resume callback, where the activity context is
 * available again.
 */
using System;
using System.Activities;
using System.ComponentModel;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business
{
    /// <summary>
    /// Vertical lookup activity in Excel.
    /// </summary>
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class VLookupX : ExcelBusinessActivity
    {
        /// <summary>
        /// The range where lookup must be done.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.VLookupX_SourceRangeDisplayName))]
        [RequiredArgument]
        public InArgument<IReadRangeRef> SourceRange { get; set; }

        /// <summary>
        /// The value to look for.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.VLookupX_LabelDisplayName))]
        [RequiredArgument]
        public InArgument<object> Label { get; set; }

        /// <summary>
        /// Specified the column index for search results from source range.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.ColumnIndex))]
        public InArgument<int> ColumnIndex { get; set; }

        /// <summary>
        /// Specifies if exact match to the Label value must be found.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Input))]
        [LocalizedDisplayName(nameof(Resources.ExactMatchDisplayName))]
        public bool ExactMatch { get; set; } = true;

        /// <summary>
        /// The variable where the value is retrieved.
        /// </summary>
        [LocalizedCategory(nameof(Resources.Output))]
        [LocalizedDisplayName(nameof(Resources.VLookupX_OutputTo))]
        public OutArgument Value { get; set; }

        /// <inheritdoc />
        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);
            // Value is a non-generic OutArgument, so it must be registered with the metadata by
            // hand to bind to a variable.
            ActivityArgumentHelper.AddNonGenericArgumentToMetadata(Value, nameof(Value), metadata, ArgumentDirection.Out);
        }

        /// <inheritdoc/>
        protected internal override async System.Threading.Tasks.Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, System.Threading.CancellationToken cancellationToken)
        {
            var sourceRange = SourceRange.Get(context);
            var label = Label.Get(context);
            var columnIndex = GetColumnIndexFromContxtOrNull(context);

            CheckParams(sourceRange, label);

            object retrievedValue = null;

            await System.Threading.Tasks.Task.Run(() =>
            {
                retrievedValue = VLookupInternal(
                    sourceRange: sourceRange,
                    label: label,
                    columnIndex: columnIndex,
                    exactMatch: ExactMatch);
            }, cancellationToken);


            return (resumeContext) =>
            {
                // Output arguments are set on the resume context, after the worker task has filled
                // retrievedValue.
                ActivityArgumentHelper.SetArgumentResult(Value, resumeContext, retrievedValue);
            };
        }

        private int? GetColumnIndexFromContxtOrNull(ActivityContext context)
        {
            // Treats an unset ColumnIndex, with no expression and the default 0, as "not given";
            // an expression that evaluates to 0 is passed on as 0.
            if (ColumnIndex.Expression is null && ColumnIndex.Get(context) == 0)
            {
                return null;
            }
            return ColumnIndex.Get(context);
        }

        internal static void CheckParams(IReadRangeRef sourceRange, object label)
        {
            if (!ExcelActivityArgumentHelper.IsValidRange(sourceRange))
            {
                throw new ArgumentNullException(Resources.InvalidRangeException);
            }

            if (label is null)
            {
                // Note the parameter name passed here is the label's display-name resource, used
                // as the exception text.
                throw new ArgumentNullException(Resources.VLookupX_LabelDisplayName);
            }
        }

        internal static object VLookupInternal(
            IReadRangeRef sourceRange,
            object label,
            int? columnIndex,
            bool exactMatch)
        {
            var labelValue = label is not null ? new ExcelValue(label) : null;
            // A label that is already an ExcelValue is used as is; any other non-null object is
            // wrapped in a new ExcelValue.
            var labelExcelValue = label is ExcelValue excelValue ? excelValue : labelValue;
            // Null or 0 both select the last column of the range. Example: a 4-column range with
            // no ColumnIndex looks up column 4, while ColumnIndex 2 looks up column 2.
            var index = columnIndex is not null and not 0 ? columnIndex.Value : sourceRange.GetNumberOfColumns();

            var retrievedValue = sourceRange.AsInternal().Parent.GetWorkbook().MetadataOperations.VLookup(
                labelExcelValue?.GetOriginalValueInExcelType(),
                sourceRange.Worksheet,
                sourceRange.Address,
                index,
                approximateMatch: !exactMatch);

            return retrievedValue;
        }
    }
}
