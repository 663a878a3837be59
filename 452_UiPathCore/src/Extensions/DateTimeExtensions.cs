/*
 * Date helpers. One formats a date as a culture-invariant SQL literal with milliseconds; the
 * others convert from UTC into a named user time zone.
 */
using System;
using Abp.Timing;
using Abp.Timing.Timezone;

namespace UiPath.Core.Extensions
{
    public static class DateTimeExtensions
    {
        public static string ToSqlString(this DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss.fff", System.Globalization.CultureInfo.InvariantCulture);
        }

        public static DateTime? ToUserTimezone(this DateTime? date, string userTimezone)
        {
            // A null date passes through unchanged as null.
            return date?.ToUserTimezone(userTimezone);
        }

        public static DateTime ToUserTimezone(this DateTime date, string userTimezone)
        {
            // The date is normalized by the Abp Clock before being converted out of UTC.
            return TimezoneHelper.ConvertFromUtc(Clock.Normalize(date), userTimezone).Value;
        }
    }
}
