/*
 * Finds the position of a value within a one-dimensional range and returns it as an integer.
 * ExecuteAsync reads the value and the range, and CheckParams both validates them and converts the
 * value into an ExcelValue. MatchFunctionInternal then runs on a worker task, and the integer is
 * written to SaveTo in the resume callback. The match mode is a design-time property, and it is
 * cast to its integer value before it is handed to the workbook's Match operation.
 */
using System;
using System.ComponentModel;
using System.Activities;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;
using Resources = UiPath.Excel.Activities.Properties.UiPath_Excel_Activities;

namespace UiPath.Excel.Activities.Business
{
    [ToolboxItemFilter("Modern")]
    [ToolboxItemFilter("Business")]
    public class MatchFunctionX : ExcelBusinessActivity
    {
        [LocalizedCategory("Input"), LocalizedDisplayName(nameof(Resources.MatchFunctionX_LookupValueDisplayName))]
        [RequiredArgument]
        public InArgument<object> ValueToMatch { get; set; }

        [LocalizedCategory("Input"), LocalizedDisplayName(nameof(Resources.MatchFunctionX_LookupRangeDisplayName))]
        [RequiredArgument]
        public InArgument<IWellDefinedReadRangeRef> InRange { get; set; }

        [LocalizedCategory("Input"), LocalizedDisplayName(nameof(Resources.MatchFunctionX_MatchFunctionTypeDisplayName))]
        public MatchType MatchFunctionType { get; set; } = MatchType.LargestValueLessOrEqual;

        [LocalizedCategory("Output"), LocalizedDisplayName(nameof(Resources.MatchFunctionX_ValueDisplayName))]
        public OutArgument<int> SaveTo { get; set; }

        protected internal override async Task<Action<AsyncCodeActivityContext>> ExecuteAsync(AsyncCodeActivityContext context, CancellationToken cancellationToken)
        {
            var range = InRange.Get(context);
            var valueToMatch = ValueToMatch.Get(context);
            // CheckParams also produces the ExcelValue used for matching, so it must run before
            // the worker task reads value.
            CheckParams(range, valueToMatch, out var value);

            // The worker lambda sets this, and the resume callback reads it once the await
            // completes.
            int retrievedValue = 0;
            await Task.Run(() =>
            {
                retrievedValue =
                    MatchFunctionInternal(range,
                                          MatchFunctionType,
                                          value);
            }, cancellationToken);

            return (resumeContext) =>
            {
                ActivityArgumentHelper.SetArgumentResult(SaveTo, resumeContext, retrievedValue);
            };
        }

        internal static void CheckParams(IWellDefinedReadRangeRef range, object valueToMatch, out ExcelValue value)
        {
            if (!ExcelActivityArgumentHelper.IsValidRange(range))
            {
                throw new ArgumentNullException(Resources.InvalidRangeException);
            }

            if (valueToMatch == null)
            {
                throw new ArgumentNullException(Resources.MatchFunctionX_LookupValueDisplayName);
            }

            // A null input has already thrown, so one of the branches below always assigns value.
            // An existing ExcelValue is reused and anything else is wrapped.
            value = null;
            if (valueToMatch is ExcelValue excelValue)
            {
                value = excelValue;
            }
            else if (valueToMatch != null)
            {
                value = new ExcelValue(valueToMatch);
            }

            var excelMetadata = range.AsInternal().Parent.GetWorkbook().MetadataOperations.GetExcelMetadataForRange(range.Address, range.Worksheet, false, false);
            // As in the lookup check, only a range spanning more than one row and more than one
            // column throws. The converted value appears in the error message.
            if (excelMetadata.NumberOfColumns > 1 && excelMetadata.NumberOfRows > 1)
            {
                throw new ExcelException(string.Format(Resources.FunctionFail_MultidimensionalRangeError,
                                                        value,
                                                        range.Worksheet,
                                                        range.Address));
            }
        }

        /// <summary>
        /// The match type travels as its underlying integer, so changing the enum's numeric values
        /// changes what Match receives.
        /// </summary>
        internal static int MatchFunctionInternal(IWellDefinedReadRangeRef range, MatchType matchFunctionType, ExcelValue value)
        {
            // Here the sheet comes before the address, the reverse of the argument order in the
            // Lookup call.
            return range.AsInternal().Parent.GetWorkbook().MetadataOperations.Match(value?.GetOriginalValueInExcelType(),
                                                                                    range.Worksheet,
                                                                                    range.Address,
                                                                                    (int)matchFunctionType);
        }
    }
}
