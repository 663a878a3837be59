/*
 * Works out whether a web element is a date input, which part of a date it holds, and which format
 * string describes its value. GetDateFormat takes the first source that yields a format: an
 * explicit DateFormat, a single component token, the displayed format of a standard HTML date
 * type, or a format inferred from the value or placeholder. The DateTimeType detectors look at
 * input type attributes, class names, aria-controls targets and date-range parents. The component
 * detectors match values, attributes or select option lists against day, month and year tokens.
 * GetDateFormatFromChildren joins the component tokens of separate child inputs with a delimiter
 * taken from the text between them. Every lookup table is static and rebuilt on each call, so the
 * only instance state is the OS culture source.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UiPath.Semantic.Activities.Enums;
using UiPath.Semantic.Activities.Extensions;
using UiPath.Semantic.Activities.Models;
using UiPath.Semantic.Activities.Services.Contracts;
using UiPath.Semantic.Activities.Services.Js;

namespace UiPath.Semantic.Activities.Services
{
    internal class DOMDateTimeService : IDOMDateTimeService
    {
        /// <summary>
        /// Whole-text separators that GetDelimiter accepts from text children; any other text, such
        /// as a space or a comma, is never picked as a delimiter.
        /// </summary>
        private static readonly string[] s_delimiters = { "/", "-", ".", };
        /// <summary>
        /// Supplies CurrentUICulture, which is passed together with the browser locale when the
        /// displayed format of a standard input type is resolved.
        /// </summary>
        private readonly IOSCultureInfo _osCultureInfo;

        public DOMDateTimeService(IOSCultureInfo osCultureInfo)
        {
            _osCultureInfo = osCultureInfo;
        }

        /// <summary>
        /// Returns null when no format can be determined, so callers must handle a missing format.
        /// </summary>
        public SemaDateTimeFormatInfo GetDateFormat(WebElementData element, WebContextData webContext)
        {
            var format = element.DateFormat;
            var formatProvider = CultureInfo.InvariantCulture.DateTimeFormat;

            // An explicit DateFormat on the element always wins over detection by type, value or
            // placeholder.
            if (!string.IsNullOrWhiteSpace(format))
            {
                return new SemaDateTimeFormatInfo(format, formatProvider);
            }

            var type = element.DateTimeType;
            switch (type)
            {
                case DateTimeType.None:
                    return null;
                case DateTimeType.Component:
                    // A component element gives only its own token, for example "dd" for a day
                    // field, and not a full date pattern.
                    return new SemaDateTimeFormatInfo(GetFormatForDateTimeComponentType(element), formatProvider);
            }

            if (type.IsStandardDateTimeType())
            {
                // webContext may be null, and then no browser locale is passed.
                var displayFormat = type.GetDisplayedStandardFormat(webContext?.BrowserLocale, _osCultureInfo.CurrentUICulture);
                return !displayFormat.IsNullOrEmpty() ? new SemaDateTimeFormatInfo(displayFormat, formatProvider) : null;
            }

            // Inference here runs with ambiguity disallowed, unlike GetNativeInputDateTimeType, so
            // an ambiguous value such as a day and month that could swap gives no format.
            return TryInferFormat(element, false, out var formatInfo) ? formatInfo : null;
        }

        /// <summary>
        /// Returns the first pattern from GetDateFormats found anywhere in the label, compared
        /// case-insensitively, and keeps the pattern's own casing; for example a label "Birth date
        /// (DD.MM.YYYY)" gives "dd.MM.yyyy".
        /// </summary>
        public SemaDateTimeFormatInfo GetDateFormatFromLabel(string label)
        {
            if (label.IsNullOrEmpty())
            {
                return null;
            }

            var dateFormats = GetDateFormats();

            // Day-first patterns are listed before month-first ones, so the day-first pattern wins
            // when a label holds both.
            foreach (var format in dateFormats)
            {
                if (label.ToLower().Contains(format.ToLower()))
                {
                    return new SemaDateTimeFormatInfo(format, CultureInfo.InvariantCulture.DateTimeFormat);
                }
            }

            return null;
        }

        /// <summary>
        /// Builds one pattern from several child inputs in document order; for example day, month
        /// and year inputs separated by "/" texts, with empty values, give "dd/MM/yyyy".
        /// </summary>
        public string GetDateFormatFromChildren(WebElementData[] children)
        {
            string delimiter = GetDelimiter(children);

            var inputs = children.Where(f => f.IsInputElement()).ToArray();
            var sb = new StringBuilder();

            for (int i = 0; i < inputs.Length; i++)
            {
                var input = inputs[i];

                // The delimiter goes only between inputs, never before the first; an input that is
                // not a Component still gets a delimiter but adds an empty token.
                if (i != 0)
                {
                    sb.Append(delimiter);
                }

                sb.Append(GetFormatForDateTimeComponentType(input));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Detection order is tag, then radio or checkbox exclusion, then the type attribute, then
        /// a valid date value, then format inference.
        /// </summary>
        public DateTimeType GetNativeInputDateTimeType(WebElementData element)
        {
            if (!element.IsInputByTag())
            {
                return DateTimeType.None;
            }

            if (element.IsRadioByType() || element.IsCheckboxByType())
            {
                return DateTimeType.None;
            }

            if (!string.IsNullOrWhiteSpace(element.Type))
            {
                switch (element.Type.ToLowerInvariant())
                {
                    case "date":
                        return DateTimeType.DateStandardType;
                    case "datetime-local":
                        return DateTimeType.DatetimeLocalStandardType;
                    case "time":
                        return DateTimeType.TimeStandardType;
                    case "week":
                        return DateTimeType.WeekStandardType;
                    case "month":
                        // Any other type value, such as "text", falls through to the value-based
                        // checks below.
                        return DateTimeType.MonthStandardType;
                }
            }

            if (element.IsValidDateByValue)
            {
                return DateTimeType.Date;
            }

            // Ambiguity is allowed here, because only the presence of a date is needed and not the
            // exact format.
            return TryInferFormat(element, true, out var _) ? DateTimeType.Date : DateTimeType.None;
        }

        public DateTimeType GetDateTimeTypeByClass(WebElementData element)
        {
            if (string.IsNullOrWhiteSpace(element.Class))
            {
                return DateTimeType.None;
            }

            // Class matching is by substring on the lowercased class string, so
            // "my-DatePicker-input" matches "datepicker".
            string className = element.Class.ToLowerInvariant();
            if (className.Contains("datetime") ||
                className.Contains("datepicker") ||
                className.Contains("date-time") ||
                className.Contains("date-picker") ||
                className.Contains("dateinput") ||
                className.Contains("date-input"))
            {
                return DateTimeType.Date;
            }

            return DateTimeType.None;
        }

        public DateTimeType GetDateTimeTypeByAriaControls(DOMCache cache, WebElementData element)
        {
            if (string.IsNullOrWhiteSpace(element.AriaControls))
            {
                return DateTimeType.None;
            }

            // When the controlled element is in the cache its class alone decides the result, even
            // if that is None; the id text is checked only when the element is not found.
            if (cache.TryGetElementById(element.AriaControls, out var controlledElement))
            {
                return GetDateTimeTypeByClass(controlledElement);
            }

            if (element.AriaControls.ContainsValueBySeparator("datepicker") || element.AriaControls.ContainsValueBySeparator("date-picker"))
            {
                return DateTimeType.Date;
            }

            return DateTimeType.None;
        }

        public DateTimeType GetDateRangeByParentClass(DOMCache cache, WebElementData element)
        {
            // Looks for an ancestor whose class contains "daterangeinput"; the second lambda is
            // true only for a parent more than twice as tall as the element.
            var parentDateRange = cache.FindParent(element, p => p.ClassContains("daterangeinput"), p => p.AbsoluteRegion.Height > element.AbsoluteRegion.Height * 2);

            return parentDateRange == null ? DateTimeType.None : DateTimeType.DateRange;
        }

        public DateTimeComponentType GetComponentTypeByOptions(WebElementData element)
        {
            if (element.OptionsAsString.IsNullOrWhiteSpace())
            {
                return DateTimeComponentType.None;
            }

            // Day, month and year tests run on the same option list, and more than one may pass.
            var options = element.GetOptions();
            var isDay = IsDay(options);
            var isMonth = IsMonth(options);
            var isYear = IsYear(options);

            if (!isDay && !isMonth && !isYear)
            {
                return DateTimeComponentType.None;
            }

            // Year is preferred, then month: a list of twelve four-digit years passes both IsYear
            // and the count-only IsMonth, and must be reported as Year.
            return isYear ? DateTimeComponentType.Year : isMonth ? DateTimeComponentType.Month : DateTimeComponentType.Day;
        }

        public DateTimeComponentType GetComponentTypeByValue(string value)
        {
            return TryGetComponentTypeByValue(value, out var type) ? type : DateTimeComponentType.None;
        }

        /// <summary>
        /// Tries each attribute in turn and stops at the first that matches: input value,
        /// placeholder, title, aria-label, anchor text, then class tokens.
        /// </summary>
        public DateTimeComponentType GeComponentTypeByAttributes(WebElementData element)
        {
            if (TryGetComponentTypeByValue(element.InputValue, out var componentType) ||
                TryGetComponentTypeByValue(element.Placeholder, out componentType) ||
                TryGetComponentTypeByValue(element.Title, out componentType) ||
                TryGetComponentTypeByValue(element.AriaLabel, out componentType) ||
                TryGetComponentTypeByValue(element.AutoAnchor?.Text, out componentType) ||
                TryGetComponentTypeByClass(element.Class?.ToLowerInvariant(), out componentType))
            {
                return componentType;
            }

            return DateTimeComponentType.None;
        }

        /// <summary>
        /// Only whole class tokens split on single spaces are compared, and only against the plain
        /// words "day", "month" and "year", not format tokens; for example "picker month" gives
        /// Month.
        /// </summary>
        private static bool TryGetComponentTypeByClass(string className, out DateTimeComponentType type)
        {
            type = DateTimeComponentType.None;

            if (string.IsNullOrWhiteSpace(className))
            {
                return false;
            }

            var classes = className.Split(' ');

            // Within one token day is checked before month and year, and the first matching token
            // decides the result.
            foreach (var attiribute in classes)
            {
                if (GetDaySynonyms().Contains(attiribute))
                {
                    type = DateTimeComponentType.Day;
                    return true;
                }

                if (GetMonthSynonyms().Contains(attiribute))
                {
                    type = DateTimeComponentType.Month;
                    return true;
                }

                if (GetYearSynonyms().Contains(attiribute))
                {
                    type = DateTimeComponentType.Year;
                    return true;
                }
            }

            return false;
        }

        private static string GetFormatForDateTimeComponentType(WebElementData element)
        {
            // Only elements already classed as Component produce a token; every other type gives
            // an empty string.
            if (element.DateTimeType != DateTimeType.Component)
            {
                return string.Empty;
            }

            switch (element.DateTimeComponentType)
            {
                case DateTimeComponentType.Day:
                    return GetDayFormat(element);
                case DateTimeComponentType.Month:
                    return GetMonthFormat(element);
                case DateTimeComponentType.Year:
                    return GetYearFormat(element);
                default:
                    return string.Empty;
            }
        }

        private static bool TryInferFormat(WebElementData element, bool allowAmbiguity, out SemaDateTimeFormatInfo formatInfo)
        {
            // The placeholder is consulted only when the input value yields no format.
            if (!DateTimeHelper.TryGetFormat(element.InputValue, allowAmbiguity, out formatInfo))
            {
                DateTimeHelper.TryGetFormat(element.Placeholder, allowAmbiguity, out formatInfo);
            }

            // Success depends on a non-blank Format in the result, not on the helper's return
            // value.
            return !string.IsNullOrWhiteSpace(formatInfo?.Format);
        }

        private static string[] GetDateFormats()
        {
            return new[]
            {
                "dd/MM/yyyy",
                "dd.MM.yyyy",
                "dd-MM-yyyy",
                "MM/dd/yyyy",
                "MM.dd.yyyy",
                "MM-dd-yyyy"
            };
        }

        /// <summary>
        /// Matching is exact after lowercasing, so "DD" or "Day" match but "day of month" does not.
        /// </summary>
        private static bool TryGetComponentTypeByValue(string value, out DateTimeComponentType type)
        {
            type = DateTimeComponentType.None;

            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            var input = value.ToLowerInvariant();

            // Order matters because day or month can contain letters
            if (IsDay(input))
            {
                type = DateTimeComponentType.Day;
                return true;
            }

            if (IsMonth(input))
            {
                type = DateTimeComponentType.Month;
                return true;
            }

            if (IsYear(input))
            {
                type = DateTimeComponentType.Year;
                return true;
            }

            return false;
        }

        private static string GetDayFormat(WebElementData element)
        {
            return "dd";
        }

        private static string GetMonthFormat(WebElementData element)
        {
            // Input value is preferred, and the placeholder is used only when the value is blank.
            var value = string.IsNullOrWhiteSpace(element.InputValue) ? element.Placeholder : element.InputValue;

            if (string.IsNullOrWhiteSpace(value))
            {
                return "MM";
            }

            var formats = GetStandardMonthFormats();
            var foundIndex = formats.IndexOf(f => f == value.ToLowerInvariant());

            // A placeholder token such as "mm" or "mmm" is returned uppercased, giving "MM" or
            // "MMM".
            if (foundIndex > -1)
            {
                return formats[foundIndex].ToUpperInvariant();
            }

            // Otherwise the shape of the value decides: "03" gives "MM", "Mar" gives "MMM" and
            // "March" gives "MMMM".
            if (value.All(char.IsDigit))
            {
                return "MM";
            }
            else if (value.Length == 3)
            {
                return "MMM";
            }
            else
            {
                return "MMMM";
            }
        }

        private static string GetYearFormat(WebElementData element)
        {
            var value = string.IsNullOrWhiteSpace(element.InputValue) ? element.Placeholder : element.InputValue;

            if (string.IsNullOrWhiteSpace(value))
            {
                return "yyyy";
            }

            var formats = GetStandardYearFormats();
            var foundIndex = formats.IndexOf(f => f == value.ToLowerInvariant());

            // Known tokens are returned as they are, since "yy" and "yyyy" are already valid
            // patterns.
            if (foundIndex > -1)
            {
                return formats[foundIndex];
            }

            // A two-character value such as "24" gives "yy"; any other length falls back to
            // "yyyy".
            if (value.Length == 2)
            {
                return "yy";
            }
            else
            {
                return "yyyy";
            }
        }

        /// <summary>
        /// Exact membership tests on the lowercased input; each also accepts the extra tokens added
        /// by the matching Get...Formats method.
        /// </summary>
        private static bool IsDay(string input)
        {
            return GetDaySynonyms().Contains(input) ||
                   GetDayFormats().Contains(input);
        }

        private static bool IsMonth(string input)
        {
            return GetMonthSynonyms().Contains(input) ||
                   GetMonthFormats().Contains(input);
        }

        private static bool IsYear(string input)
        {
            return GetYearSynonyms().Contains(input) ||
                   GetYearFormats().Contains(input);
        }

        /// <summary>
        /// A day list needs 28 to 32 options, which leaves room for one leading placeholder entry
        /// around a 31-day list.
        /// </summary>
        private static bool IsDay(string[] options)
        {
            const int monthDays = 28;
            const int maxDays = 32;

            if (options.Length < monthDays || options.Length > maxDays)
            {
                return false;
            }

            // Entries before the first "1" or "01" are ignored; for example ["Day", "1", …, "31"]
            // has 32 options and passes.
            int firstDayIndex = options.IndexOf((o) => o == "1" || o == "01");

            if (firstDayIndex == -1)
            {
                return false;
            }

            var number = 1;

            // Due to different view models we check from the first day element
            for (int i = firstDayIndex + 1; i < options.Length; i++)
            {
                number++;

                // Each following option must be the next number, either plain or zero-padded, so
                // "2" and "02" are both accepted after "1".
                if (options[i] != number.ToString() && options[i] != number.ToString("00"))
                {
                    return false;
                }
            }

            return true;
        }

        private static bool IsMonth(string[] options)
        {
            // A month list is recognised only by its size: twelve months, or thirteen with one
            // extra entry such as a placeholder.
            const int monthsCount = 12;

            var length = options.Length;
            return length == monthsCount || length == monthsCount + 1;
        }

        private static bool IsYear(string[] options)
        {
            const int yearsCount = 5;

            if (options.Length < yearsCount)
            {
                return false;
            }

            const int maxYear = 2200;
            const int minYear = 1000;

            // Counts four-digit values between 1000 and 2200 inclusive; for example ["Year",
            // "2020", …, "2024"] has six options and five years, so it passes.
            var yearsFourDigitsLength = options.Count(o =>
                o.Length == 4 && int.TryParse(o, out var number) && number >= minYear && number <= maxYear);
            // Every option, or every option but one, must be such a year.
            return options.Length == yearsFourDigitsLength + 1 || options.Length == yearsFourDigitsLength;
        }

        private static string[] GetDaySynonyms()
        {
            return new[]
            {
                "day"
            };
        }

        private static string[] GetDayFormats()
        {
            // Standard tokens plus one extra accepted token; the standard lists alone are used
            // when a token must be converted into a pattern.
            return GetStandardDayFormats().Union(new string[] { "zz" }).ToArray();
        }

        private static string[] GetStandardDayFormats()
        {
            return new[]
            {
                "dd"
            };
        }

        private static string[] GetMonthSynonyms()
        {
            return new[]
            {
                "month"
            };
        }

        private static string[] GetMonthFormats()
        {
            return GetStandardMonthFormats().Union(new string[] { "ll" }).ToArray();
        }

        private static string[] GetStandardMonthFormats()
        {
            return new[]
            {
                "mm",
                "mmm"
            };
        }

        private static string[] GetYearSynonyms()
        {
            return new[]
            {
                "year"
            };
        }

        private static string[] GetYearFormats()
        {
            return GetStandardYearFormats().Union(new string[] { "aaaa" }).ToArray();
        }

        private static string[] GetStandardYearFormats()
        {
            return new[]
            {
                "yy",
                "yyyy"
            };
        }

        private static string GetDelimiter(WebElementData[] children)
        {
            var delimiters = new HashSet<string>();

            // Only text children whose whole text is one of s_delimiters count.
            foreach (var child in children.Where(f => f.IsValidTextElement()))
            {
                var text = child.InnerText;

                if (s_delimiters.IndexOf(d => d == text) != -1)
                {
                    delimiters.Add(text);
                }
            }

            // With no separator text found, components are joined by a single space.
            if (!delimiters.Any())
            {
                return " ";
            }

            // "/" beats "-", and "-" beats "."; for example texts "." and "-" give "-", so only
            // "." can reach the last return.
            if (delimiters.Contains("/"))
            {
                return "/";
            }

            if (delimiters.Contains("-"))
            {
                return "-";
            }

            return delimiters.FirstOrDefault();
        }
    }
}
