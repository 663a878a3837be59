/*
 * Converts compact SAP date text of eight digits (year, month, day) into a DateTime, using the
 * exact pattern yyyyMMdd and the shared default culture. Any text that does not match raises an
 * RfcException.
 */
using System;
using System.Globalization;
using SapCo2.Wrapper.Exception;
using UiPath.TestManagementHub.Common.Validators;

namespace UiPath.TestManagementHub.Heatmap.Helper
{
    public static class SapDateTimeHelper
    {
        public static readonly string DateFormat = "yyyyMMdd";
        public static readonly CultureInfo Provider = CultureProvider.DefaultCulture;

        public static DateTime ParseSapDateString(string dateString)
        {
            // Exact parsing returns false for null, separators, extra characters or an impossible
            // month or day, and that leads to the throw below.
            var success =  DateTime.TryParseExact(dateString, DateFormat, Provider, DateTimeStyles.None, out var result);

            if (!success)
            {
                throw new RfcException($"Couldn't convert date {dateString} to DateTime.");
            }

            return result;
        }
    }
}
