// Stand-in for the UI-automation library's date and time format inference (see the csproj): the calls that part
// 275 makes. A text is cut into sections (digits, letters, separators); rules built from date and time parts give
// candidate .NET formats, and a candidate is kept when the text parses with it.
using System.Globalization;
using System.Text.RegularExpressions;

namespace UiPath.UIAutomationNext.Utils
{
    /// <summary>What a section of a date or time text is.</summary>
    [Flags]
    public enum DateTimeSectionTypes
    {
        None = 0,
        Date = 1,
        Time = 2,
        AmPm = 4,
        Other = 8,
    }

    /// <summary>A section of a date or time text: its raw text and what it is.</summary>
    public class DateTimeSection
    {
        public DateTimeSection(string rawValue, DateTimeSectionTypes sectionType)
        {
            RawValue = rawValue;
            SectionType = sectionType;
        }

        public string RawValue { get; }

        public DateTimeSectionTypes SectionType { get; }
    }

    /// <summary>A rule made of date and time parts, and the .NET formats it stands for.</summary>
    public class ComposedRule
    {
        public ComposedRule(IReadOnlyList<string> parts, IReadOnlyList<string> formats)
        {
            Parts = parts;
            Formats = formats;
        }

        public IReadOnlyList<string> Parts { get; }

        public IReadOnlyList<string> Formats { get; }
    }

    /// <summary>Builds the rules for orders of parts such as ["Date"] or ["Date", "Time"].</summary>
    public class DateTimeRuleGenerator
    {
        public static readonly DateTimeRuleGenerator Default = new DateTimeRuleGenerator();

        private static readonly string[] DateFormats =
        {
            "d/M/yyyy", "dd/MM/yyyy", "M/d/yyyy", "MM/dd/yyyy", "yyyy/MM/dd", "d.M.yyyy", "dd.MM.yyyy", "yyyy-MM-dd", "dd-MM-yyyy",
            "MM-dd-yyyy", "d/M/yy", "M/d/yy", "dd.MM.yy", "d MMM yyyy", "d MMMM yyyy", "MMM d, yyyy", "MMMM d, yyyy", "dddd, MMMM d, yyyy",
            "ddd, MMM d, yyyy", "MMM d yyyy", "yyyyMMdd",
        };

        private static readonly string[] TimeFormats = { "H:mm", "HH:mm", "H:mm:ss", "HH:mm:ss", "h:mm tt", "h:mm:ss tt", "hh:mm tt", "hh:mm:ss tt" };

        public IEnumerable<ComposedRule> Generate(params string[][] orders)
        {
            foreach (var order in orders)
            {
                IEnumerable<string> formats = new[] { string.Empty };
                foreach (var part in order)
                {
                    var partFormats = string.Equals(part, "Time", StringComparison.OrdinalIgnoreCase) ? TimeFormats : DateFormats;
                    formats = formats.SelectMany(prefix => partFormats.Select(f => prefix.Length == 0 ? f : prefix + " " + f)).ToList();
                }

                yield return new ComposedRule(order, formats.ToList());
            }
        }
    }

    /// <summary>Date and time formats: parsing, candidates and checks.</summary>
    public static class DateTimeUtils
    {
        private static readonly Regex SectionRegex = new Regex(@"\d+|\p{L}+|[^\d\p{L}]+", RegexOptions.Compiled);

        private static readonly Regex FormatRegex = new Regex(@"^[dMyHhmsftzgK\s/\\.,:\-|'T]+$", RegexOptions.Compiled);

        public static bool TryParseDate(string text, string format, out DateTime dateTime) =>
            TryParseDate(text, format, null, out dateTime);

        public static bool TryParseDate(string text, string format, DateTimeFormatInfo formatInfo, out DateTime dateTime)
        {
            dateTime = default;
            if (string.IsNullOrWhiteSpace(text) || string.IsNullOrWhiteSpace(format))
            {
                return false;
            }

            return DateTime.TryParseExact(text.Trim(), format, formatInfo ?? CultureInfo.CurrentCulture.DateTimeFormat, DateTimeStyles.AllowWhiteSpaces, out dateTime);
        }

        /// <summary>
        /// The format without the sections that the browser shows disabled because the minimum and maximum dates
        /// (yyyy-MM-dd, as date inputs give them) fix them: the year when both are in one year, the month too when
        /// both are in one month, the day too when both are one day. A removed section takes the separator after it
        /// (or, at the end, the one before it). Browsers that don't disable sections get the format unchanged.
        /// </summary>
        public static string TrimDateTimeDisabledSections(string format, string minDate, string maxDate, UiPath.UIAutomationNext.Enums.NBrowserType browserType)
        {
            if (string.IsNullOrEmpty(format) || !browserType.SupportsDateTimeDisabledSections() ||
                !DateTime.TryParseExact(minDate ?? string.Empty, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var min) ||
                !DateTime.TryParseExact(maxDate ?? string.Empty, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var max))
            {
                return format;
            }

            var result = format;
            if (min.Year == max.Year)
            {
                result = RemoveSection(result, 'y');
                if (min.Month == max.Month)
                {
                    result = RemoveSection(result, 'M');
                    if (min.Day == max.Day)
                    {
                        result = RemoveSection(result, 'd');
                    }
                }
            }

            return result;
        }

        private static string RemoveSection(string format, char letter)
        {
            var match = Regex.Match(format, letter + "+[^A-Za-z]*");
            if (!match.Success)
            {
                return format;
            }

            var removed = format.Remove(match.Index, match.Length);
            return match.Index + match.Length >= format.Length ? Regex.Replace(removed, "[^A-Za-z]+$", string.Empty) : removed;
        }

        /// <summary>Whether the text reads as a .NET date or time format (letters of formats and separators only).</summary>
        public static bool MayBeDateTimeFormat(string text) =>
            !string.IsNullOrWhiteSpace(text) && !text.Any(char.IsDigit) && FormatRegex.IsMatch(text);

        public static List<string> GetDateTimePatterns(DateTimeFormatInfo formatInfo) =>
            (formatInfo ?? DateTimeFormatInfo.InvariantInfo).GetAllDateTimePatterns().Distinct().ToList();

        public static IEnumerable<string> GetPossibleFormats(IEnumerable<string> patterns, string text, DateTimeFormatInfo formatInfo) =>
            (patterns ?? Enumerable.Empty<string>()).Where(pattern => TryParseDate(text, pattern, formatInfo, out _)).Distinct();

        /// <summary>
        /// The formats of the rules that the text parses with, under the helper's culture, when the validator accepts
        /// the text's sections.
        /// </summary>
        public static IEnumerable<string> GetDateTimePossiblePatterns(IEnumerable<ComposedRule> rules, string text, DateTimeFormatHelper helper,
            Func<ICollection<DateTimeSection>, bool> sectionsValidator)
        {
            if (string.IsNullOrWhiteSpace(text) || rules is null)
            {
                return Enumerable.Empty<string>();
            }

            var sections = GetSections(text, helper);
            if (sectionsValidator != null && !sectionsValidator(sections))
            {
                return Enumerable.Empty<string>();
            }

            var formatInfo = helper?.FormatInfo ?? CultureInfo.CurrentCulture.DateTimeFormat;
            return rules.SelectMany(rule => rule.Formats).Where(format => TryParseDate(text, format, formatInfo, out _)
                                                                          || TryParseDate(text, format, DateTimeFormatInfo.InvariantInfo, out _)).Distinct();
        }

        /// <summary>Cuts a text into sections: numbers and names are date or time parts, the rest separators.</summary>
        public static List<DateTimeSection> GetSections(string text, DateTimeFormatHelper helper)
        {
            var formatInfo = helper?.FormatInfo ?? DateTimeFormatInfo.InvariantInfo;
            var sections = new List<DateTimeSection>();
            foreach (Match match in SectionRegex.Matches(text ?? string.Empty))
            {
                var value = match.Value;
                DateTimeSectionTypes type;
                if (char.IsDigit(value[0]))
                {
                    type = DateTimeSectionTypes.Date | DateTimeSectionTypes.Time;
                }
                else if (char.IsLetter(value[0]))
                {
                    var isAmPm = string.Equals(value, formatInfo.AMDesignator, StringComparison.OrdinalIgnoreCase)
                                 || string.Equals(value, formatInfo.PMDesignator, StringComparison.OrdinalIgnoreCase);
                    var isName = helper != null && (helper.IsFullMonthName(value) || helper.IsAbbreviatedMonthName(value)
                                                    || helper.IsFullDayName(value) || helper.IsAbbreviatedDayName(value));
                    type = isAmPm ? DateTimeSectionTypes.AmPm | DateTimeSectionTypes.Other
                         : isName ? DateTimeSectionTypes.Date
                         : DateTimeSectionTypes.Other;
                }
                else
                {
                    type = DateTimeSectionTypes.Other;
                }

                sections.Add(new DateTimeSection(value, type));
            }

            return sections;
        }
    }
}
