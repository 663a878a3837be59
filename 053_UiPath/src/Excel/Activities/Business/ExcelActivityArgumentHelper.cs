/*
 * Extension helpers that read activity arguments and accept them only when they hold a range or
 * cell reference attached to an open Excel workbook. The validity checks are handed as predicates,
 * with an error message, to TryGetValueWithPredicate. Two more helpers handle lists of string
 * column arguments: one collects their non-empty runtime values, and the other registers each one
 * as a runtime argument while metadata is cached.
 */
using System.Activities;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using UiPath.Excel.Activities.Properties;
using UiPath.Shared.Activities;

namespace UiPath.Excel.Activities.Business
{
    internal static class ExcelActivityArgumentHelper
    {
        /// <summary>
        /// Same check as the overload below, with the default invalid-range message.
        /// </summary>
        public static T GetValidRangeOrThrow<T>(this InArgument<T> inArgument, ActivityContext context) where T : IReadRangeRef
        {
            return inArgument.GetValidRangeOrThrow(context, UiPath_Excel_Activities.InvalidRangeException);
        }

        public static T GetValidRangeOrThrow<T>(this InArgument<T> inArgument, ActivityContext context, string errorMessage) where T : IReadRangeRef
        {
            return inArgument.TryGetValueWithPredicate(context, IsValidRange, errorMessage);
        }

        /// <summary>
        /// A null reference is invalid; otherwise the range is valid only when its internal view
        /// reports that it is attached to Excel.
        /// </summary>
        public static bool IsValidRange<T>(this T value) where T : IReadRangeRef
        {
            if (value is null)
            {
                return false;
            }

            return value.AsInternal().IsAttachedToExcel();
        }

        public static T GetValidCellRefOrThrow<T>(this InArgument<T> inArgument, ActivityContext context, string errorMessage) where T : IReadCellRef
        {
            return inArgument.TryGetValueWithPredicate(context, IsValidExcelCellRef, errorMessage);
        }

        internal static bool IsValidExcelCellRef<T>(this T value) where T : IReadCellRef
        {
            if (value is null)
            {
                return false;
            }

            return value.AsInternal().IsAttachedToExcel();
        }

        /// <summary>
        /// Null arguments and null or empty values are skipped while order is kept, so three
        /// arguments whose second value is empty give two names.
        /// </summary>
        public static IEnumerable<string> GetColumns(this IEnumerable<InArgument<string>> columns, AsyncCodeActivityContext context)
        {
            List<string> result = new List<string>();
            foreach (InArgument<string> argument in columns)
            {
                string value = argument?.Get(context);
                if (!string.IsNullOrEmpty(value))
                {
                    result.Add(value);
                }
            }

            return result;
        }

        public static void RegisterArguments(this IEnumerable<InArgument<string>> columns, CodeActivityMetadata metadata)
        {
            // A null sequence registers nothing instead of throwing.
            columns = columns ?? Enumerable.Empty<InArgument<string>>();
            foreach ((var column, var index) in columns.Select((column, index) => (column, index)))
            {
                // Names come from position, so the first column is bound as attachmentArg0, the
                // second as attachmentArg1, and so on.
                var runtimeArgument = new RuntimeArgument($"attachmentArg{index}", typeof(string), ArgumentDirection.In);
                metadata.Bind(column, runtimeArgument);
                metadata.AddArgument(runtimeArgument);
            }
        }
    }
}
