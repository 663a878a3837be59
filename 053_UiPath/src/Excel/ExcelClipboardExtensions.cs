/*
 * Lets range arguments accept the shared clipboard placeholder besides real ranges.
 * IsClipboardPlaceholder compares a range by reference with ExcelClipboardX.Value. The argument
 * helper uses that check to return a placeholder or valid range, and throws otherwise.
 */
using System;
using System.Activities;
using UiPath.Excel.Activities.Business;
using UiPath.Excel.Activities.Properties;

namespace UiPath.Excel
{
    internal static class ExcelClipboardExtensions
    {
        public static bool IsClipboardPlaceholder(this IReadRangeRef range)
        {
            var readWriteRangeRef = range as IReadWriteRangeRef;
            // Comparing with == on interface types is reference equality, so only the single
            // shared placeholder instance matches.
            return readWriteRangeRef != null && readWriteRangeRef == ExcelClipboardX.Value;
        }

        public static T GetValidRangeOrClipboardPlaceholderOrThrow<T>(this InArgument<T> inArgument, ActivityContext context) where T : IReadRangeRef
        {
            var range = inArgument.Get(context);

            // The placeholder is checked first, since its members throw and would not survive
            // ordinary range validation.
            if (range.IsClipboardPlaceholder() || ExcelActivityArgumentHelper.IsValidRange(range))
                return range;

            throw new ArgumentNullException(UiPath_Excel_Activities.InvalidRangeException);
        }

    }
}
