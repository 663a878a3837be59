/*
 * Looks up a label in a source range and returns the found value through an untyped output.
 * ExecuteAsync reads the three arguments and checks them with CheckParams on the calling thread.
 * It then runs LookupRangeInternal on a worker task and hands the result to a callback that writes
 * it into Value. Both the check and the lookup reach the workbook through the range's parent. The
 * result range is optional, and when given it must not span more than one row and more than one
 * column at once.
 */
using System;
using System.ComponentModel;
using System.Activities;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;

namespace UiPath.Excel.Activities.Business
{
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class LookupX : ExcelBusinessActivity
    {
        [LocalizedCategory("Input"), LocalizedDisplayName(nameof(Resources.LookupX_SourceRangeDisplayName))]
        [RequiredArgument]
        public InArgument<IReadRangeRef> SourceRange { get; set; }

        [LocalizedCategory("Input"), LocalizedDisplayName(nameof(Resources.LookupX_ResultRangeDisplayName))]
        public InArgument<IReadRangeRef> ResultRange { get; set; }

        [LocalizedCategory("Input"), LocalizedDisplayName(nameof(Resources.LookupX_LabelDisplayName))]
        [RequiredArgument]
        public InArgument<object> Label { get; set; }

        [LocalizedCategory("Output"), LocalizedDisplayName(nameof(Resources.LookupX_Result))]
        public OutArgument Value { get; set; }

        protected override void CacheMetadata(CodeActivityMetadata metadata)
        {
            base.CacheMetadata(metadata);

            // Value is a non-generic OutArgument, so after the base pass it is registered here by
            // hand with direction Out.
            ActivityArgumentHelper.AddNonGenericArgumentToMetadata(Value, nameof(Value), metadata, ArgumentDirection.Out);
        }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var range = SourceRange.Get(context);
            var label = Label.Get(context);
            var resultRange = ResultRange.Get(context);
            // The check runs before the worker task starts, so a bad range or a null label throws
            // without any lookup being attempted.
            CheckParams(range, label, resultRange);

            // The worker lambda fills this, and the resume callback reads it after the await
            // completes.
            object retrievedValue = null;
            await Task.Run(() =>
            {
                retrievedValue =
                    LookupRangeInternal(range,
                                        label,
                                        resultRange);
            }, cancellationToken);

            // The output is written in the returned callback, which receives the resume context,
            // and not on the worker thread.
            return (resumeContext) =>
            {
                ActivityArgumentHelper.SetArgumentResult(Value, resumeContext, retrievedValue);
            };
        }

        /// <summary>
        /// Throws for an invalid source range, a null label, or a result range that is invalid or
        /// two-dimensional. A null result range is accepted and skips its checks.
        /// </summary>
        internal static void CheckParams(IReadRangeRef range, object label, IReadRangeRef resultRange)
        {
            if (!ExcelActivityArgumentHelper.IsValidRange(range))
            {
                throw new ArgumentNullException(Resources.InvalidRangeException);
            }

            if (label == null)
            {
                throw new ArgumentNullException(Resources.LookupX_LabelDisplayName);
            }

            if (resultRange != null)
            {
                if (!ExcelActivityArgumentHelper.IsValidRange(resultRange))
                {
                    throw new ArgumentNullException(Resources.InvalidRangeException);
                }

                var excelMetadata = resultRange.AsInternal().Parent.GetWorkbook().MetadataOperations.GetExcelMetadataForRange(resultRange.Address, resultRange.Worksheet, false, false);
                // A range is rejected only when it has more than one column and also more than one
                // row. A 1x5 row or a 5x1 column passes, while a 2x2 block throws.
                if (excelMetadata.NumberOfColumns > 1 && excelMetadata.NumberOfRows > 1)
                {
                    throw new ExcelException(string.Format(Resources.FunctionFail_MultidimensionalRangeError,
                                                            label,
                                                            resultRange.Worksheet,
                                                            resultRange.Address));
                }
            }
        }

        /// <summary>
        /// Turns the label into an ExcelValue and passes its Excel-typed value, the source address
        /// and sheet, and the optional result address to the workbook's Lookup.
        /// </summary>
        internal static object LookupRangeInternal(IReadRangeRef range, object label, IReadRangeRef resultRange)
        {
            var lookupValue = label != null ? new ExcelValue(label) : null;
            // A label that already is an ExcelValue takes precedence over the wrapper built from
            // it.
            var lookupObject = (label as ExcelValue) ?? lookupValue;

            // A null result address is sent when no result range was given.
            return range.AsInternal().Parent.GetWorkbook().MetadataOperations.Lookup(lookupObject?.GetOriginalValueInExcelType(),
                                                                                     range.Address,
                                                                                     range.Worksheet,
                                                                                      resultRange != null ? resultRange.Address : null);
        }
    }
}
