using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using UiPath.Semantic.Activities.Extensions;
using UiPath.UIAutomationNext.Utils;
using UiPath.Semantic.Activities.Models;
using static System.SystemExtensions;

namespace UiPath.Semantic.Activities.Services
{
    /// <summary>
    /// Infers date and date-time patterns from text and converts between text and DateTime. Shared
    /// state lives in static fields with no locking, so concurrent callers can see each other's
    /// cached rules and patterns.
    /// </summary>
    internal static class DateTimeHelper
    {
        /// <summary>
        /// Letters that may appear in a format this class accepts; FilterFormats drops any
        /// candidate containing a letter outside this set.
        /// </summary>
        private static readonly HashSet<char> s_dateTimeLiterals = new HashSet<char>() { 'F', 'H', 'K', 'M', 'T', 'd', 'f', 'g', 'h', 'm', 's', 't', 'y', 'z' };

        // The next fileds are used for caching purposes: date String -> List of rules -> DateTime Object. As passing a list of
        // rules from the string to DateTime is an automatically initiated process, s_dateTimePattern keeps the current list of rules.
        private static List<ComposedRule> s_dateTimeRules;
        /// <summary>
        /// Null until GetPossibleFormatsBasedOnCultures finds a match, after which later lookups
        /// try that culture's pattern list first, with that culture's format info.
        /// </summary>
        private static List<string> s_dateTimePatterns;
        private static DateTimeFormatInfo s_dateTimePatternsFormatInfo;

        /// <summary>
        /// Method returns a list of all possible date patterns existing for a string.
        /// </summary>
        /// <param name="text"> Text to be validated </param>
        /// <returns> A list of patterns for the <paramref name="text"/> <see cref="String"/>.</returns>
        /// <summary>
        /// Whether every format reads the value as the same date (so the choice among them does not matter for it);
        /// a value that some format can't read makes them differ. No formats, or one, agree.
        /// </summary>
        public static bool AreEqualDateTimeFormatsForValue(string value, string[] formats)
        {
            if (formats == null || formats.Length < 2)
            {
                return true;
            }

            DateTime? first = null;
            foreach (var format in formats)
            {
                if (!DateTime.TryParseExact(value, format, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out var date))
                {
                    return false;
                }

                first ??= date;
                if (first.Value != date)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Takes the ordinal suffix off day numbers ("March 3rd, 2024" gives "March 3, 2024"); false, and the text
        /// unchanged, when there is none.
        /// </summary>
        public static bool TryExcludeOrdinalIndicator(string text, out string withoutOrdinal)
        {
            withoutOrdinal = text;
            if (string.IsNullOrEmpty(text))
            {
                return false;
            }

            withoutOrdinal = s_ordinalIndicator.Replace(text, "$1");
            return withoutOrdinal != text;
        }

        private static readonly System.Text.RegularExpressions.Regex s_ordinalIndicator =
            new System.Text.RegularExpressions.Regex(@"\b([0-9]{1,2})(st|nd|rd|th)\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

        public static string[] GetDatePossiblePatterns(string text)
        {
            // Null, empty and whitespace-only text yields an empty array rather than running the
            // rule generator.
            if (text.IsNullOrWhiteSpace())
            {
                return Array.Empty<string>();
            }

            // Only pure "Date" rules are used here, so time-only or date-time candidates are never
            // produced.
            var dateTimeRules = DateTimeRuleGenerator.Default.Generate(new[] { "Date" }).ToList();
            // Keeps only patterns containing y, M and d, so a partial pattern like "MM/dd" is
            // discarded.
            var filteredFormats = GetDateTimePossiblePatterns(text, dateTimeRules, out _).Where(HasAllDateComponents).ToArray();
            return filteredFormats;
        }

        /// <summary>
        /// Method determines if two date formats have the same parameters.
        /// Compares apparition order of date components
        /// </summary>
        /// <param name="format1">First format</param>
        /// <param name="format2">Second format</param>
        /// <returns>Boolean indicating what formats form a pair</returns>
        public static bool AreSimilarDateFormats(string format1, string format2) => GetDisplayFormat(format1).Equals(GetDisplayFormat(format2));

        /// <summary>
        /// Method gets the order of date components to be displayed in a UI element
        /// </summary>
        /// <param name="format"> Format</param>
        /// <returns>String representing the displayed format</returns>
        public static string GetDisplayFormat(string format)
        {
            if (string.IsNullOrEmpty(format))
            {
                return string.Empty;
            }
            // The index checks ignore case, so a lowercase "m" (minutes) also counts as a month
            // position.
            var daysIndex = format.IndexOf("d", StringComparison.InvariantCultureIgnoreCase);
            var monthsIndex = format.IndexOf("M", StringComparison.InvariantCultureIgnoreCase);
            var yearsIndex = format.IndexOf("y", StringComparison.InvariantCultureIgnoreCase);

            // y or Y == year
            // m or M == month

            if (yearsIndex < monthsIndex)
            {
                // A missing component gives -1, which compares as coming first; a format without
                // days, for example, falls into a days-first branch.
                if (daysIndex <= monthsIndex)
                {
                    return "yyyy dd MMMM";
                }
                else // monthsIndex < daysIndex
                {
                    return "yyyy MMMM dd";
                }
            }
            else
            {
                if (daysIndex < monthsIndex)
                {
                    return "dd MMMM yyyy";
                }
                else // monthsIndex < daysIndex
                {
                    return "MMMM dd yyyy";
                }
            }
        }

        /// <summary>
        /// Method determines what string format does the given <paramref name="targetText"/> value have and return the
        /// that format along with working format info
        /// </summary>
        /// <param name="targetText"> Text to be filtered </param>
        /// <param name="allowAmbiguity">If true, it will not throw an exception when there are one or more possible formats available, but will just return the first one.</param>
        /// <param name="dateTimeFormatInfo"> All information about the format for the given target text</param>
        /// <returns> True if <paramref name="targetText"/> has a valid format and false otherwise </returns>
        public static bool TryGetFormat(string targetText, bool allowAmbiguity, out SemaDateTimeFormatInfo dateTimeFormatInfo)
        {
            dateTimeFormatInfo = null;
            // Stays invariant unless the text only validates against the OS culture or the rules
            // infer another culture.
            var inferredDateTimeFormatInfo = DateTimeFormatInfo.InvariantInfo;

            // Null or empty text fails before any conversion or rule generation.
            if (targetText.IsNullOrEmpty())
            {
                return false;
            }

            // Verify if it is a date time format ("yyyy MMMM dd")
            string dotNetFormat = ConvertToDotNetDateFormat(targetText);
            // User-style patterns like "mm/dd/yyyy" are rewritten with uppercase MM so .NET reads
            // months, not minutes.
            if (dotNetFormat != null)
            {
                targetText = dotNetFormat;
            }
            // Text that already looks like a format string is checked as a pattern; anything else
            // is treated as a value whose format must be inferred.
            if (DateTimeUtils.MayBeDateTimeFormat(targetText))
            {
                // Invariant culture is tried first; the OS culture is only a fallback.
                bool validFormat = IsValidFormat(targetText, DateTimeFormatInfo.InvariantInfo);
                if (!validFormat)
                {
                    validFormat = IsValidFormat(targetText, OSCultureInfo.CurrentCulture.DateTimeFormat);
                    inferredDateTimeFormatInfo = validFormat ? OSCultureInfo.CurrentCulture.DateTimeFormat : DateTimeFormatInfo.InvariantInfo;
                }
                if (!validFormat)
                {
                    return false;
                }
            }
            // If not a date time, try getting the appropriate format from rules
            else
            {
                try
                {
                    // Rules are built once and cached; the set covers date, date-then-time and
                    // time-then-date orders.
                    var dateTimeRules = s_dateTimeRules ??= DateTimeRuleGenerator
                        .Default
                        .Generate(new[] { "Date" }, new[] { "Date", "Time" }, new[] { "Time", "Date" })
                        .ToList();

                    // gets the format for the present parameter
                    SemaDateTimeFormatInfo semaFormat = GetFormatForDateTimeValue(targetText, dateTimeRules, allowAmbiguity);
                    // A null result means no pattern matched or, without allowAmbiguity, several
                    // distinct ones did.
                    if (semaFormat == null)
                    {
                        return false;
                    }

                    targetText = semaFormat.Format;
                    inferredDateTimeFormatInfo = semaFormat.FormatInfo;
                }
                catch
                {
                    // Any exception from rule generation or inference is reported as failure
                    // rather than propagated.
                    return false;
                }
            }

            dateTimeFormatInfo = new SemaDateTimeFormatInfo(targetText, inferredDateTimeFormatInfo);
            return true;
        }

        /// <summary>
        /// Tries to parse the date of an input text with a defined date format
        /// </summary>
        /// <param name="sourceText">The input text</param>
        /// <param name="fallbackFormat">Default format to be used if the format cannot be inferred by the input text</param>
        /// <param name="asDateTime">The parsed date time</param>
        /// <returns>True if successful</returns>
        public static bool TryGetDateTimeFromDateString(string sourceText, SemaDateTimeFormatInfo fallbackFormat, out DateTime asDateTime)
        {
            asDateTime = default;

            if (string.IsNullOrWhiteSpace(sourceText))
            {
                return false;
            }

            // Ambiguity is not allowed here, so text matching several distinct patterns falls
            // through to the fallback format.
            if (TryGetFormat(sourceText, false, out var format))
            {
                if (DateTimeUtils.TryParseDate(sourceText, format.Format, format.FormatInfo, out asDateTime))
                {
                    return true;
                }
            } 
            // The fallback is only tried when it has a non-blank format; a null fallback simply
            // ends in false.
            if (!string.IsNullOrWhiteSpace(fallbackFormat?.Format) && DateTimeUtils.TryParseDate(sourceText, fallbackFormat.Format, fallbackFormat.FormatInfo, out asDateTime))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Tries to parse the string of a DateTime object, with a defined date format.
        /// </summary>
        /// <param name="dateTime">The input text</param>
        /// <param name="targetFormatInfo">The date format the string should be returned in.</param>
        /// <param name="asDateString">The parsed date time</param>
        /// <returns>True if successful</returns>
        public static bool TryGetDateStringFromDateTime(DateTime dateTime, SemaDateTimeFormatInfo targetFormatInfo, out string asDateString)
        {
            try{
                // Any exception, including a null targetFormatInfo or an invalid format, makes
                // this return false with a null string.
                asDateString = dateTime.ToString(targetFormatInfo.Format, targetFormatInfo.FormatInfo);
                return true;
            }catch{}
            
            asDateString = null;
            return false;
        }

        /// <summary>
        /// Pads a component to two letters only when its letter appears once. Replace affects every
        /// occurrence, so the order matters: M is expanded before m and they are case-distinct,
        /// e.g. "M/d/yyyy h:m" becomes "MM/dd/yyyy hh:mm". Null passes through unchanged.
        /// </summary>
        public static string ExpandFormat(string format)
        {
            if (format != null)
            {
                if (format.HasOnlyOneInstanceOf("M"))
                {
                    format = format.Replace("M", "MM");
                }
                if (format.HasOnlyOneInstanceOf("d"))
                {
                    format = format.Replace("d", "dd");
                }
                if (format.HasOnlyOneInstanceOf("h"))
                {
                    format = format.Replace("h", "hh");
                }
                if (format.HasOnlyOneInstanceOf("H"))
                {
                    format = format.Replace("H", "HH");
                }
                if (format.HasOnlyOneInstanceOf("m"))
                {
                    format = format.Replace("m", "mm");
                }
                if (format.HasOnlyOneInstanceOf("s"))
                {
                    format = format.Replace("s", "ss");
                }
            }
            return format;
        }

        /// <summary>
        /// Accepts a rule match only if every non-date, non-time section is a known separator and
        /// the last separator section is not an AM/PM marker.
        /// </summary>
        private static bool CustomSectionsValidator(ICollection<DateTimeSection> sections)
        {
            // "t" is listed so a literal T between date and time, as in ISO-style text, is
            // accepted; raw values are lowercased and trimmed before comparison.
            var dateSeparators = ImmutableHashSet.ToImmutableHashSet(new string[] { "", "/", "\\", ".", ",", "|", "-", ":", "t", " " });

            var separatorSections = sections.Where(s => s.SectionType.HasFlag(DateTimeSectionTypes.Other) &&
                                                        !s.SectionType.HasFlag(DateTimeSectionTypes.Time) &&
                                                        !s.SectionType.HasFlag(DateTimeSectionTypes.Date))
                                            .ToArray();

            var lastSection = separatorSections.LastOrDefault();
            if (lastSection is not null)
            {
                if (lastSection.SectionType.HasFlag(DateTimeSectionTypes.AmPm))
                {
                    return false;
                }
            }

            return !separatorSections.Select(s => s.RawValue.ToLowerInvariant().Trim())
                                     .Except(dateSeparators)
                                     .Any();
        }

        /// <summary>
        /// Recognises a few common user-written date patterns and returns the .NET equivalent, or
        /// null if none match.
        /// </summary>
        private static string ConvertToDotNetDateFormat(string targetText)
        {
            if (targetText.IsNullOrEmpty())
            {
                return null;
            }

            // Spaces are removed before matching, so "mm / dd / yyyy" and "mm/dd/yyyy" are treated
            // alike.
            targetText = targetText.Replace(" ", "");

            char separator = '\0';
            // The first non-letter character is taken as the separator; the same one must appear
            // in both positions for a match.
            foreach (var ch in targetText)
            {
                if (!char.IsLetter(ch))
                {
                    separator = ch;
                    break;
                }
            }

            if (separator == '\0')
            {
                return null;
            }

            // A single lowercase "m" before "dd/yyyy" is still read as month, e.g. "m/dd/yyyy"
            // gives "MM/dd/yyyy".
            if ($"mm{separator}dd{separator}yyyy".Equals(targetText, StringComparison.OrdinalIgnoreCase) ||
                $"m{separator}dd{separator}yyyy".Equals(targetText, StringComparison.OrdinalIgnoreCase)) 
            { 
                return $"MM{separator}dd{separator}yyyy"; 
            }
            if ($"dd{separator}mm{separator}yyyy".Equals(targetText, StringComparison.OrdinalIgnoreCase))
            {
                return $"dd{separator}MM{separator}yyyy";
            }
            if ($"mm{separator}dd{separator}yy".Equals(targetText, StringComparison.OrdinalIgnoreCase))
            {
                return $"MM{separator}dd{separator}yy";
            }
            if ($"dd{separator}mm{separator}yy".Equals(targetText, StringComparison.OrdinalIgnoreCase))
            {
                return $"dd{separator}MM{separator}yy";
            }
            if ($"yy{separator}mm{separator}dd".Equals(targetText, StringComparison.OrdinalIgnoreCase))
            {
                return $"yy{separator}MM{separator}dd";
            }
            if ($"yyyy{separator}mm{separator}dd".Equals(targetText, StringComparison.OrdinalIgnoreCase))
            {
                return $"yyyy{separator}MM{separator}dd";
            }
            return null;
        }

        /// <summary>
        /// Returns one pattern for the text, falling back to culture patterns when rules give
        /// nothing. Returns null if none fit, or if several remain and ambiguity is not allowed.
        /// </summary>
        private static SemaDateTimeFormatInfo GetFormatForDateTimeValue(string dateTimeText, List<ComposedRule> rules, bool allowAmbiguity)
        {
            // check if there are enough separators to create a pattern
            // we need at least two of them
            if (dateTimeText.Where(c => !char.IsLetterOrDigit(c)).Count() <= 1)
            {
                // Text with fewer than two non-alphanumeric characters, such as "2020-01", cannot
                // form a pattern.
                return null;
            }

            string[] possibleFormats = GetDateTimePossiblePatterns(dateTimeText, rules, out var inferredDateTimeFormatInfo).ToArray();
            possibleFormats = FilterFormats(possibleFormats).ToArray();

            if (possibleFormats.Length == 0)
            {
                // The culture fallback first tries the cached pattern list of the last winning
                // culture; when that gives nothing, it scans the OS culture then invariant and
                // caches the winning pattern list.
                if (s_dateTimePatterns is not null)
                {
                    inferredDateTimeFormatInfo = s_dateTimePatternsFormatInfo;
                    possibleFormats = DateTimeUtils.GetPossibleFormats(s_dateTimePatterns, dateTimeText, inferredDateTimeFormatInfo).ToArray();
                }
                if (possibleFormats.Length == 0)
                {
                    var dateTimeFormats = new DateTimeFormatInfo[] { OSCultureInfo.CurrentCulture.DateTimeFormat, DateTimeFormatInfo.InvariantInfo };
                    possibleFormats = GetPossibleFormatsBasedOnCultures(dateTimeText, dateTimeFormats, out inferredDateTimeFormatInfo).ToArray();
                }
            }

            if (possibleFormats.Length == 0)
            {
                return null;
            }

            // Candidates that differ only in padding, like "MM/dd/yyyy" and "M/d/yyyy", collapse
            // into one compressed format.
            if (TryCollapseFormatsIntoOne(possibleFormats, out var format))
            {
                return new SemaDateTimeFormatInfo(format, inferredDateTimeFormatInfo);
            }
            else if (allowAmbiguity)
            {
                // With ambiguity allowed, the first surviving candidate wins, so candidate order
                // decides the result.
                return new SemaDateTimeFormatInfo(possibleFormats.First(), inferredDateTimeFormatInfo);
            }

            // there are multiple possible formats available, cannot choose one automatically
            return null;
        }

        /// <summary>
        /// Inverse of ExpandFormat: shortens a pair only when it appears exactly once. Null or
        /// empty input yields null.
        /// </summary>
        private static string CompressFormat(string format)
        {
            if (format.IsNullOrEmpty())
            {
                return null;
            }

            if (format.HasOnlyOneInstanceOf("MM"))
            {
                format = format.Replace("MM", "M");
            }
            if (format.HasOnlyOneInstanceOf("dd"))
            {
                format = format.Replace("dd", "d");
            }
            if (format.HasOnlyOneInstanceOf("hh"))
            {
                format = format.Replace("hh", "h");
            }
            if (format.HasOnlyOneInstanceOf("HH"))
            {
                format = format.Replace("HH", "H");
            }
            if (format.HasOnlyOneInstanceOf("mm"))
            {
                format = format.Replace("mm", "m");
            }
            if (format.HasOnlyOneInstanceOf("ss"))
            {
                format = format.Replace("ss", "s");
            }
            return format;
        }

        private static IEnumerable<string> GetDateTimePossiblePatterns(string dateTimeText, List<ComposedRule> rules, out DateTimeFormatInfo dateTimeFormatInfo)
        {
            var helper = SemaDateTimeFormatHelper.DefaultFormatHelper;

            // Each candidate is kept only if the text really parses with it under the helper's
            // inferred culture.
            var filteredFormats = DateTimeUtils
                .GetDateTimePossiblePatterns(rules, dateTimeText, helper, CustomSectionsValidator)
                .Select(f => DateTimeUtils.TryParseDate(dateTimeText, f, helper.GetInferredDateTimeFormatInfo(), out _) ? f : null) // Ensure that parsing the time will succeed
                .Where(t => t != null);

            // Read after building the query but before it is enumerated, so this value reflects
            // the helper's state at this point.
            dateTimeFormatInfo = helper.GetInferredDateTimeFormatInfo();

            return filteredFormats;
        }

        private static bool IsValidFormat(string targetText, DateTimeFormatInfo formatInfo)
        {
            // Any fixed sample date works; it just checks that the pattern formats into text that
            // parses back.
            DateTime dateTime = new DateTime(2010, 01, 01);
            // A real format string has no digits, so digit-bearing text is treated as a value, not
            // a pattern.
            if (targetText.Any(c => char.IsDigit(c)))
            {
                return false;
            }

            string generatedDateTimeString = string.Empty;
            try
            {
                generatedDateTimeString = dateTime.ToString(targetText, formatInfo);
            }
            catch
            {
                return false;
            }

            // the generated text should be different than the target text and parsable
            if (DateTime.TryParse(generatedDateTimeString, formatInfo, DateTimeStyles.None, out _))
            {
                // Output identical to the input means no specifier was substituted, so the text
                // was not a pattern.
                return generatedDateTimeString != targetText;
            }

            return false;
        }

        private static IEnumerable<string> GetPossibleFormatsBasedOnCultures(string dateTimeText, DateTimeFormatInfo[] dateTimeFormatsInfo, out DateTimeFormatInfo inferredDateTimeFormatInfo)
        {
            inferredDateTimeFormatInfo = DateTimeFormatInfo.InvariantInfo;
            List<string> formats = new List<string>();
            if (dateTimeFormatsInfo is null)
            {
                return formats;
            }

            // The first culture producing any match wins; later cultures are not consulted.
            foreach (var formatInfo in dateTimeFormatsInfo)
            {
                var dateTimePatterns = DateTimeUtils.GetDateTimePatterns(formatInfo);
                formats = DateTimeUtils.GetPossibleFormats(dateTimePatterns, dateTimeText, formatInfo).ToList();
                if (formats.Count > 0)
                {
                    inferredDateTimeFormatInfo = formatInfo;
                    s_dateTimePatternsFormatInfo = formatInfo;
                    s_dateTimePatterns = dateTimePatterns;
                    return formats;
                }
            }

            return formats;
        }

        private static IEnumerable<string> FilterFormats(string[] formats)
        {
            List<string> filteredFormats = new List<string>();
            if (formats is null)
            {
                return filteredFormats;
            }

            foreach (var format in formats)
            {
                // Drops day-without-month and hour-without-minute candidates, and any using
                // letters outside the known set.
                if (HasDayComponent(format) && !HasMonthComponent(format))
                {
                    // sorting will result in prioritizing the formats that have day and month
                    continue;
                }
                // time filters
                if (HasHourComponent(format) && !HasMinuteComponent(format))
                {
                    // sorting will result in prioritizing the formats that have hour and minute
                    continue;
                }
                if (HasOnlyDateTimeLiterals(format))
                {
                    char? dateSeparator = GetDateSeparatorFromFormat(format);
                    char? timeSeparator = GetTimeSeparatorFromFormat(format);

                    // A date and time sharing one separator character, like "dd:MM:yyyy HH:mm", is
                    // rejected as implausible.
                    if (dateSeparator != null && timeSeparator != null && dateSeparator == timeSeparator)
                    {
                        continue;
                    }

                    filteredFormats.Add(format);
                }
            }
            return filteredFormats;
        }

        private static bool TryCollapseFormatsIntoOne(string[] formats, out string collapsedFormat)
        {
            collapsedFormat = null;

            if (formats == null || formats.Length == 0)
            {
                return false;
            }

            string firstFormatCompressed = CompressFormat(formats.First());

            // determine if all formats are the same when compressed
            bool allFormatsAreTheSame = formats
                .Select(f => CompressFormat(f))
                .All(f => f.Equals(firstFormatCompressed));

            collapsedFormat = allFormatsAreTheSame
                ? firstFormatCompressed
                : null;
            return allFormatsAreTheSame;
        }

        private static char? GetDateSeparatorFromFormat(string format)
        {
            // Takes the character just before the first date letter; a format that starts with a
            // date letter has none.
            int firstDateComponent = format.IndexOfAny(new char[] { 'M', 'd', 'y' });
            int dateSeparatorIndex = firstDateComponent - 1;

            if (dateSeparatorIndex < 0)
            {
                return null;
            }

            return format[dateSeparatorIndex];
        }

        private static char? GetTimeSeparatorFromFormat(string format)
        {
            int lastTimeComponentIndex = format.LastIndexOfAny(new[] { 'H', 'h' });
            int timeSeparatorIndex = lastTimeComponentIndex + 1;

            // No H/h found gives index 0, and a trailing hour leaves nothing after it; both yield
            // null.
            if (timeSeparatorIndex == 0 || timeSeparatorIndex == format.Length)
            {
                return null;
            }

            return format[timeSeparatorIndex];
        }

        private static bool HasOnlyDateTimeLiterals(string format)
        {
            return !format
                .Where(char.IsLetter)
                .Except(s_dateTimeLiterals)
                .Any();
        }

        private static bool HasYearComponent(string format)
        {
            return format.Contains("y");
        }

        private static bool HasMonthComponent(string format)
        {
            return format.Contains("M");
        }

        private static bool HasDayComponent(string format)
        {
            return format.Contains("d");
        }

        private static bool HasHourComponent(string format)
        {
            return format.Contains("h") || format.Contains("H");
        }

        private static bool HasMinuteComponent(string format)
        {
            // Lowercase only, since uppercase M means month.
            return format.Contains("m");
        }

        private static bool HasAllDateComponents(string format)
        {
            return HasYearComponent(format) &&
                   HasMonthComponent(format) &&
                   HasDayComponent(format);
        }

    }
}
