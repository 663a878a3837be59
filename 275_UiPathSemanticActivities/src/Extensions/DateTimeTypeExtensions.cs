/*
 * Turns date-time type values into format strings, either a culture-specific pattern for display
 * or a fixed pattern for stored values. Display patterns come from the requested locale when that
 * locale can be resolved, and otherwise from the supplied OS UI culture. Resolved cultures are
 * kept in a thread-safe static cache keyed by the locale string, so each locale is resolved once
 * for the whole process, including locales that fail to resolve.
 */
using System.Collections.Concurrent;
using System.Globalization;
using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Extensions;

internal static class DateTimeTypeExtensions
{
    private static readonly ConcurrentDictionary<string, DateTimeFormatInfo> s_dateTimeFormatCache = new ConcurrentDictionary<string, DateTimeFormatInfo>();

    /// <summary>
    /// Note: may return null for types such e.g. 'week'
    /// </summary>
    public static string GetDisplayedStandardFormat(this DateTimeType type, string? locale, CultureInfo osUICulture)
    {
        // Types not handled by any branch below leave this null, so week and month are not the
        // only inputs that yield null.
        string returnValue = null;
        // A null locale or one that cannot be resolved falls back to the OS UI culture's patterns.
        if (!TryCreateSpecificCulture(locale, out DateTimeFormatInfo dateTimeFormatInfo))
            dateTimeFormatInfo = osUICulture.DateTimeFormat;
        if (type == DateTimeType.DateStandardType)
            returnValue = dateTimeFormatInfo.ShortDatePattern;
        else if (type == DateTimeType.TimeStandardType)
            returnValue = dateTimeFormatInfo.ShortTimePattern;
        else if (type == DateTimeType.DatetimeLocalStandardType)
            returnValue = dateTimeFormatInfo.ShortDatePattern + " " + dateTimeFormatInfo.ShortTimePattern;
        else if (type == DateTimeType.WeekStandardType || type == DateTimeType.MonthStandardType)
            return null;
        return returnValue;
    }

    /// <summary>
    /// Note: may return null for types such e.g. 'week'
    /// </summary>
    public static string GetValueStandardFormat(this DateTimeType type)
    {
        // These patterns do not depend on any culture; week, month and any other type get null.
        if (type == DateTimeType.DateStandardType)
            return "yyyy-MM-dd";
        if (type == DateTimeType.TimeStandardType)
            return "HH:mm";
        if (type == DateTimeType.DatetimeLocalStandardType)
            return "yyyy-MM-ddTHH:mm";
        return null;
    }

    public static bool IsStandardDateTimeType(this DateTimeType type)
    {
        return type == DateTimeType.DateStandardType ||
               type == DateTimeType.DatetimeLocalStandardType ||
               type == DateTimeType.WeekStandardType ||
               type == DateTimeType.MonthStandardType ||
               type == DateTimeType.TimeStandardType;
    }

    private static bool TryCreateSpecificCulture(string? culture, out DateTimeFormatInfo format)
    {
        // This check is needed because ConcurrentDictionary rejects null keys.
        if (culture is null)
        {
            format = null;
            return false;
        }

        // A culture name that throws is cached as null, so later calls with that name return false
        // without trying again; under contention the factory may run more than once for one key.
        format = s_dateTimeFormatCache.GetOrAdd(culture, key =>
        {
            try
            {
                return CultureInfo.CreateSpecificCulture(key).DateTimeFormat;
            }
            catch
            {
                // CreateSpecificCulture  could throw ArgumentException
                return null;
            }
        });

        return format is not null;
    }
}
