/*
 * Builds the picker of standard .NET date-time format specifiers for a chosen culture. Each item's
 * id is the single-letter specifier. Its label joins the specifier, a localized name and a sample
 * of one fixed date rendered in that culture. Items follow the key order of the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Activities.DesignViewModels;
using System.Linq;
using UiPath.Activities.System.Properties;
using UiPath.Shared.Activities;
using UiPath.Shared.Activities.Extensions;

namespace UiPath.Activities.System.Workflow.ViewModels
{
	internal static class DateTimeFormatDataSourceBuilder
	{
		/// <summary>
		/// Using a dictionary to keep the standard format keys and their respecting display names + keeping the same order.
        /// Order: https://learn.microsoft.com/en-us/dotnet/standard/base-types/standard-date-and-time-format-strings.
		/// </summary>
		private static readonly Dictionary<string, string> standardDateTimeFormatsDisplayName = new()
        {
            { "d", UiPath_System_Activities.StandardDateTimeFormat_ShortDatePatternName},
            { "D", UiPath_System_Activities.StandardDateTimeFormat_LongDatePatternName},
            { "f", UiPath_System_Activities.StandardDateTimeFormat_FullDateTimePatternName_ShortTime},
            { "F", UiPath_System_Activities.StandardDateTimeFormat_FullDateTimePatternName_LongTime},
            { "g", UiPath_System_Activities.StandardDateTimeFormat_GeneralDateTimePatternName_ShortTime},
            { "G", UiPath_System_Activities.StandardDateTimeFormat_GeneralDateTimePatternName_LongTime},
            { "m", UiPath_System_Activities.StandardDateTimeFormat_MonthDayDateTimePatternName},
            { "o", UiPath_System_Activities.StandardDateTimeFormat_RoundTripDateTimePatternName},
            { "r", UiPath_System_Activities.StandardDateTimeFormat_RFC1123DateTimePatternName},
            { "s", UiPath_System_Activities.StandardDateTimeFormat_SortableDatePatternName},
            { "t", UiPath_System_Activities.StandardDateTimeFormat_ShortTimePatternName},
            { "T", UiPath_System_Activities.StandardDateTimeFormat_LongTimeDatePatternName},
            { "u", UiPath_System_Activities.StandardDateTimeFormat_UniversalSortableDatePatternName},
            { "U", UiPath_System_Activities.StandardDateTimeFormat_UniversalFullDatePatternName},
            { "y", UiPath_System_Activities.StandardDateTimeFormat_YearMonthDatePatternName }
        };

        /// <summary>
        /// The culture is captured by the label lambda, so labels reflect the culture passed when
        /// this source is built, and a different culture needs a new call.
        /// </summary>
        public static DataSource<string> ConfigureFormatDataSource(global::System.Globalization.CultureInfo selectedCulture) =>
			DataSourceBuilder<string>
				.WithId(t => t)
				.WithLabel(t => GetStandardFormatLabel(t, standardDateTimeFormatsDisplayName.Get(t), selectedCulture))
				.WithData(standardDateTimeFormatsDisplayName.Keys.ToList())
				.Build();

        private static string GetStandardFormatLabel(string format, string displayName, global::System.Globalization.CultureInfo selectedCulture)
        {
            // Using a datetime equivalent of "Saturday, January 1, 1972 20:21:00"
            DateTime sample = new(1972, 1, 1, 20, 21, 0);

            // The "U" specifier converts to UTC and treats this unspecified-kind value as local
            // time, so its sample shifts with the machine's time zone; under en-US the "d" label
            // reads "d - name (1/1/1972)".
            return $"{format} - {displayName} ({sample.ToString(format, selectedCulture)})";
        }
    }
}
