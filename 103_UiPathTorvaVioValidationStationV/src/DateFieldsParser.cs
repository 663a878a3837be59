using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace UiPath.TorvaVio.ValidationStation.ValueParsing
{
    /// <summary>
    /// Class for parsing dates from different date formats, possibly for different languages.
    /// </summary>
    internal static class DateFieldsParser
    {
        // \b - A boundary position at the start or end of a word
        private static readonly char[] s_trimmedChars = { '.', '?', '!', ',', ';', ':', '(', ')' };

        // First: Matches a one or two numbers of 3 digits\
        // (e.g. "162", "162 323") + spaces between them
        // Second: Matches a 2 digit number
        // Third: Matches 2 two digit numbers greater than 13
        private const string OneOrTwoNumbers3DigitsEach =
            @"\b\d{3}(?:\s\d{3})?\b";

        /// <summary>
        /// Matches 32 to 39 as a whole word. Numbers from 40 up are not matched by this part.
        /// </summary>
        private const string TwoDigitNumberGreaterThan31 = @"\b3[23456789]\b";

        /// <summary>
        /// Matches two words separated by one space, each from 13 to 99, such as "45 17". Neither
        /// can be a month, so they cannot both be a day and a month. Not matched right after a
        /// month number, where they are the day and two-digit year of a date.
        /// </summary>
        private const string Two2DigitNumbersGreaterThan13 =
            @"(?<!\b(?:0?[1-9]|1[012])\s)\b(?:(?:1[3456789])|[2-9][0-9])\s(?:(?:1[3456789])|[2-9][0-9])\b";

        /// <summary>
        /// Only the first match is removed, in RemoveInvalidItems. Input is already lower-cased and
        /// has single spaces, so \s matches exactly one space.
        /// </summary>
        private static readonly Regex s_invalidDateRegex = new Regex(
            $@"{OneOrTwoNumbers3DigitsEach}|{TwoDigitNumberGreaterThan31}|{Two2DigitNumbersGreaterThan13}",
            RegexOptions.Compiled);

        // Invalid month as in 14 2023
        private static readonly Regex s_monthGreaterThan12Regex =
            new Regex(
                $@"^(?:(?:1[3456789])|[2-9][0-9])\s\d{{4}}$",
                RegexOptions.Compiled);

        // If write "sept" instead of "sep", remove the "t"
        // e.g. change "06 sept 2016" to "06 sep 2016"
        // Matches "sept" that is not with a
        // LOWER Unicode case character before and after
        private static readonly Regex s_usMonthRegex =
            new Regex(
                @"(?<!\p{Ll})sept(?!\p{Ll})",
                RegexOptions.Compiled);

        // Matches 1 or more whitespaces
        private static readonly Regex s_spaceRegex =
            new Regex(
                @"\s+",
                RegexOptions.Compiled);

        // Matches an apostrophe or anything that does not match one of the following
        // - letter (\w): a-z and A-Z
        // - digit (\w): 0-9
        // - underscore (\w)
        // - whitespace (\s): pace, tab, etc
        private static readonly Regex s_cleanRegex = new Regex(
            @"[^\w\s]|'",
            RegexOptions.Compiled);

        // Matches special chracters '?','!',';','(',')',':'
        // - Backslashes are used to interpret the given characters in their literal sense
        // - '|' acts as OR which means that either that character can be substituted as a pattern match
        private static readonly Regex s_punctuationRegex = new Regex(
            @"\?|!|;|\(|\)|:",
            RegexOptions.Compiled);

        /// <summary>
        /// ToImmutableDictionary throws on a duplicate key, so each language code may appear only
        /// once in the culture data.
        /// </summary>
        private static readonly ImmutableDictionary<string, string> s_supportedCultures =
            CultureDataProvider.GetCultureData().ToImmutableDictionary(k => k.LanguageCode, v => v.CultureCode);

        /// <summary>
        /// Tried last in the fallback list, so a full date is always preferred over a lone year or
        /// month.
        /// </summary>
        private static readonly DateFormatInfo[] s_yearAndMonthFormats =
        {
            new DateFormatInfo("yyyy", hasMonth: false, hasDay: false), // year only
            new DateFormatInfo("MMMM", hasYear: false, hasDay: false),  // month only
            new DateFormatInfo("MMM", hasYear: false, hasDay: false),   // month only
        };

        /// <summary>
        /// Order matters: the first format that parses wins. "d M yyyy" comes after "M d yyyy", so
        /// "03 04 2020" is read as March 4. Ordinal suffixes are joined to the day in
        /// PreProcessValue, which is why formats like d'st' have no space.
        /// </summary>
        private static readonly DateFormatInfo[] s_basicDateFormats =
        {
            new DateFormatInfo("d MMMM yyyy"),
            new DateFormatInfo("yyyy M d"),
            new DateFormatInfo("M d yyyy"),
            new DateFormatInfo("d M yyyy"),
            new DateFormatInfo("M d yy"),
            new DateFormatInfo("M d y"),
            new DateFormatInfo("MMMM d yyyy"),
            new DateFormatInfo("yyyy MMM d"),
            new DateFormatInfo("yyyy MMMM d'st'"),
            new DateFormatInfo("yyyy MMMM d'nd'"),
            new DateFormatInfo("yyyy MMMM d'rd'"),
            new DateFormatInfo("yyyy MMMM d'th'"),
            new DateFormatInfo("MMMM d'st' yyyy"),
            new DateFormatInfo("MMMM d'nd' yyyy"),
            new DateFormatInfo("MMMM d'rd' yyyy"),
            new DateFormatInfo("MMMM d'th' yyyy"),
            new DateFormatInfo("d'st of' MMMM yyyy"),
            new DateFormatInfo("d'nd of' MMMM yyyy"),
            new DateFormatInfo("d'rd of' MMMM yyyy"),
            new DateFormatInfo("d'th of' MMMM yyyy"),
            new DateFormatInfo("d'st day of' MMMM yyyy"),
            new DateFormatInfo("d'nd day of' MMMM yyyy"),
            new DateFormatInfo("d'rd day of' MMMM yyyy"),
            new DateFormatInfo("d'th day of' MMMM yyyy"),
            new DateFormatInfo("d'st' MMMM yyyy"),
            new DateFormatInfo("d'nd' MMMM yyyy"),
            new DateFormatInfo("d'rd' MMMM yyyy"),
            new DateFormatInfo("d'th' MMMM yyyy"),
            new DateFormatInfo("dMMMyy"),
            new DateFormatInfo("d MMM yy"),
            new DateFormatInfo("d MMMM yy"),
            new DateFormatInfo("dMMM yy"),
            new DateFormatInfo("d MMMyy"),
            new DateFormatInfo("d MMMyy"),
            new DateFormatInfo("dMMM yy"),
            new DateFormatInfo("dMMMMyyyy"),
            new DateFormatInfo("dMMMMyy"),
            new DateFormatInfo("dMMMM yy"),
            new DateFormatInfo("d MMMyyyy"),
            new DateFormatInfo("dMMM yyyy"),
            new DateFormatInfo("d MMMMyyyy"),
            new DateFormatInfo("dMMMM yyyy"),
            new DateFormatInfo("dMMMyyyy"),
            new DateFormatInfo("d MMM yyyy"),
            new DateFormatInfo("MMM d yy"),
            new DateFormatInfo("MMMM d yyyy"),
            new DateFormatInfo("MMM d yyyy"),
            new DateFormatInfo("yyyy M", hasDay: false),
            new DateFormatInfo("yyyy MMM", hasDay: false),
            new DateFormatInfo("yyyy MMMM", hasDay: false),
            new DateFormatInfo("MMMM yyyy", hasDay: false),
            new DateFormatInfo("MMM yyyy", hasDay: false),
            new DateFormatInfo("M yyyy", hasDay: false),
            new DateFormatInfo("MMMyy", hasDay: false),
            new DateFormatInfo("MMMyyyy", hasDay: false),
            new DateFormatInfo("d MMMM", hasYear: false),
            new DateFormatInfo("MMMM d", hasYear: false),
            new DateFormatInfo("MMM d", hasYear: false),
            new DateFormatInfo("d MMM", hasYear: false),
            new DateFormatInfo("dMMM", hasYear: false),
            new DateFormatInfo("MMMd", hasYear: false),
            new DateFormatInfo("d'st' MMMM", hasYear: false),
            new DateFormatInfo("d'nd' MMMM", hasYear: false),
            new DateFormatInfo("d'rd' MMMM", hasYear: false),
            new DateFormatInfo("d'th' MMMM", hasYear: false),
            new DateFormatInfo("d'st of' MMMM", hasYear: false),
            new DateFormatInfo("d'nd of' MMMM", hasYear: false),
            new DateFormatInfo("d'rd of' MMMM", hasYear: false),
            new DateFormatInfo("d'th of' MMMM", hasYear: false),
            new DateFormatInfo("d'st day of' MMMM", hasYear: false),
            new DateFormatInfo("d'nd day of' MMMM", hasYear: false),
            new DateFormatInfo("d'rd day of' MMMM", hasYear: false),
            new DateFormatInfo("d'th day of' MMMM", hasYear: false),
            new DateFormatInfo("MMMM d'st'", hasYear: false),
            new DateFormatInfo("MMMM d'nd'", hasYear: false),
            new DateFormatInfo("MMMM d'rd'", hasYear: false),
            new DateFormatInfo("MMMM d'th'", hasYear: false),
            new DateFormatInfo("M d", hasYear: false)
        };

        /// <summary>
        /// Has to be declared after both source arrays, because static fields are set in text order
        /// and an earlier field would read null.
        /// </summary>
        private static readonly DateFormatInfo[] s_allDateFormats = BuildDateFormatsArray();

        private static DateFormatInfo[] BuildDateFormatsArray()
        {
            return s_basicDateFormats.Concat(s_yearAndMonthFormats).ToArray();
        }

        /// <summary>
        /// Checks inputed date format.
        /// <para>
        /// If format provided try to parse only using that and supplied language.
        /// Otherwise, check language given and attempt to parse using specific culture
        /// for that language. Then falls back to a predefined list that mainly handles
        /// en-US
        /// Returns first match.
        /// </para>
        /// </summary>
        /// <param name="value">Value presented to parser.</param>
        /// <param name="language">Language of the document</param>
        /// <param name="parseFormat">String containing the date format to be tried by parser</param>
        /// <returns>Immutable array of the final derived output properties.</returns>
        public static ImmutableArray<DerivedValue> Parse(string value, string language, string parseFormat)
        {
            // Empty, null or whitespace input gives an empty result and never reaches a parser.
            if (string.IsNullOrWhiteSpace(value))
                return ImmutableArray<DerivedValue>.Empty;

            DateFormatInfo? parseFormatInfo = CreateFormatInfo(parseFormat);

            // An explicit format that fails does not stop parsing. The culture and fallback steps
            // still run.
            if (parseFormatInfo != null)
            {
                ImmutableArray<DerivedValue> result = TryParseFixedFormat(value, parseFormatInfo.Value);
                if (result.Length > 0)
                    return result;
            }

            // A language that is null or not in the culture data skips straight to the invariant
            // fallback.
            if (language != null && s_supportedCultures.TryGetValue(language, out var cultureCode))
            {
                // Only the culture step strips punctuation here. The fixed format gets the raw
                // value, and the fallback does its own cleanup.
                var result = TryParseStandardFormats(CleanValue(value), cultureCode);
                if (result.Length > 0)
                    return result;
            }

            // The untouched value is passed on. PreProcessValue cleans it separately.
            return TryParseBasicUSFormats(value);
        }

        /// <summary>
        /// If input format is provided, parsed into a <see cref="DateFormatInfo"/>
        /// </summary>
        /// <param name="parseFormat">String containing the date format to be tried by parser</param>
        /// <returns>An object containing the <see cref="DateFormatInfo"/></returns>
        private static DateFormatInfo? CreateFormatInfo(string parseFormat)
        {
            if (string.IsNullOrWhiteSpace(parseFormat))
                return null;

            // Checked case-insensitively, so "MM" and "mm" both count as having a month, even
            // though "mm" means minutes in .NET. Any 'd' counts as a day, including one from
            // "ddd".
            var lower = parseFormat.ToLowerInvariant();
            var hasYear = lower.Contains("y");
            var hasMonth = lower.Contains("m");
            var hasDay = lower.Contains("d");

            // A format that names no date part is ignored, and parsing goes on with the culture
            // step.
            if (!hasMonth && !hasYear && !hasDay)
                return null;

            return new DateFormatInfo(parseFormat, hasYear, hasMonth, hasDay);
        }

        /// <summary>
        /// Remove special Characters
        /// </summary>
        /// <param name="value">Value to be cleaned</param>
        /// <returns>Value without special Characters</returns>
        private static string CleanValue(string value)
        {
            // The comma is kept inside the value but dropped from the end, so "5 May 2020,"
            // becomes "5 May 2020". Periods are not removed.
            return s_punctuationRegex.Replace(value, "").TrimEnd(',');
        }

        /// <summary>
        /// Tries to parse the value using the date patterns of the given culture,
        /// then the year only and month only formats
        /// </summary>
        /// <param name="value">Value to be examined</param>
        /// <param name="cultureCode">Culture used identified by <see cref="CultureDataProvider"/></param>
        /// <returns>ImmutableArray of the final derived output properties</returns>
        private static ImmutableArray<DerivedValue> TryParseStandardFormats(string value, string cultureCode)
        {
            // Throws CultureNotFoundException for a name the runtime does not know.
            var culture = CultureInfo.CreateSpecificCulture(cultureCode);

            foreach (var format in culture.DateTimeFormat.GetAllDateTimePatterns())
            {
                if (DateTime.TryParseExact(value, format, culture, DateTimeStyles.None, out var parsed))
                {
                    // A match on the culture's year-month pattern reports no day. A match on its
                    // month-day pattern reports no year. The month is always reported.
                    bool hasFullYear = IsSpecialFormat(format, culture.DateTimeFormat.YearMonthPattern);
                    bool hasFullMonth = IsSpecialFormat(format, culture.DateTimeFormat.MonthDayPattern);

                    return new DateFormatInfo(format, !hasFullMonth, true, !hasFullYear).AsDerivedParts(parsed);
                }
            }

            // These use the culture's month names, so "mai" can match MMMM under French.
            foreach (var full in s_yearAndMonthFormats)
            {
                if (DateTime.TryParseExact(value, full.Format, culture, DateTimeStyles.None, out var parsed))
                {
                    return full.AsDerivedParts(parsed);
                }
            }

            return ImmutableArray<DerivedValue>.Empty;
        }

        private static bool IsSpecialFormat(string format, string specialFormat)
        {
            return string.Equals(format, specialFormat, StringComparison.Ordinal);
        }

        /// <summary>
        /// Tries North American formats: "MMM d yyyy","MM/dd/yyyy", "MM/dd/yy", "MM-yyyy"
        /// </summary>
        private static ImmutableArray<DerivedValue> TryParseBasicUSFormats(string value)
        {
            var cleanedValue = PreProcessValue(value);

            foreach (var dateFormat in s_allDateFormats)
            {
                // The invariant culture means only English month names and abbreviations can match
                // here.
                if (DateTime.TryParseExact(cleanedValue, dateFormat.Format, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsed))
                {
                    return dateFormat.AsDerivedParts(parsed);
                }
            }

            return ImmutableArray<DerivedValue>.Empty;
        }

        private static ImmutableArray<DerivedValue> TryParseFixedFormat(string value, DateFormatInfo parseFormat)
        {
            // AllowWhiteSpaces lets extra spaces around and inside the value pass with the
            // caller's own format.
            if (DateTime.TryParseExact(value, parseFormat.Format, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out var parsed))
            {
                return parseFormat.AsDerivedParts(parsed);
            }
            else
            {
                return ImmutableArray<DerivedValue>.Empty;
            }
        }

        /// <summary>
        /// Clean the date value by removing dates containing 3 digits or numbers > 31
        /// </summary>
        /// <param name="value">Value to be pre-processed</param>
        /// <returns>Pre-Processed value</returns>
        private static string PreProcessValue(string value)
        {
            // Punctuation and apostrophes become spaces, so "06/09/2016" becomes "06 09 2016". The
            // suffix joins turn "5 th" into "5th". They act on any " st" in the text, not only
            // after a digit.
            var parsedValue = s_cleanRegex.Replace(value, " ")
                .Trim(s_trimmedChars)
                .ToLowerInvariant()
                .Replace(" st", "st")
                .Replace(" nd", "nd")
                .Replace(" rd", "rd")
                .Replace(" th", "th");

            var spaceRegexResult = s_spaceRegex.Replace(parsedValue, " ");

            // The "sept" fix runs before invalid items are removed, so abbreviated months match
            // MMM as "sep".
            return RemoveInvalidItems(s_usMonthRegex.Replace(spaceRegexResult, "sep")).Trim();
        }

        /// <summary>
        /// Removes 3 digits number or numbers that are > 31 to prevent
        /// inaccuracy during date parsing
        /// </summary>
        /// <param name="value">Value to be cleaned</param>
        /// <returns>Cleaned value</returns>
        private static string RemoveInvalidItems(string value)
        {
            // Anchored to the whole value and checked first. "14 2016" becomes "2016", which then
            // matches "yyyy" as a year only.
            Match monthGreaterThan12 = s_monthGreaterThan12Regex.Match(value);
            if (monthGreaterThan12.Success)
            {
                // Remove invalid month from the mathced date
                // E.g. "14 2016" -> "2016"
                return value.Remove(monthGreaterThan12.Index, 2);
            }

            Match invalidDateMatch = s_invalidDateRegex.Match(value);
            if (invalidDateMatch.Success)
            {
                // Only the first invalid match is removed. "162 323 5 2020" becomes " 5 2020", and
                // the caller then trims it.
                return value.Remove(invalidDateMatch.Index, invalidDateMatch.Length);
            }

            return value;
        }

        /// <summary>
        /// Structure to hold the <see cref="Format"/> and identify which elements are
        /// part of the format.  (e.g. has No day, so the day is left out)
        /// </summary>
        private struct DateFormatInfo
        {
            private readonly bool _hasYear;
            private readonly bool _hasMonth;
            private readonly bool _hasDay;

            /// <summary>
            /// Date format to be parsed.
            /// </summary>
            public readonly string Format;

            /// <summary>
            /// Every part defaults to present. Callers switch off only the parts their format
            /// lacks.
            /// </summary>
            public DateFormatInfo(string format, bool hasYear = true, bool hasMonth = true, bool hasDay = true)
            {
                Format = format;
                _hasYear = hasYear;
                _hasMonth = hasMonth;
                _hasDay = hasDay;
            }

            /// <summary>
            /// Parts are added in the order year, month, day. Values are not zero-padded, so March
            /// gives "3".
            /// </summary>
            public ImmutableArray<DerivedValue> AsDerivedParts(DateTime date)
            {
                ImmutableArray<DerivedValue>.Builder builder = ImmutableArray.CreateBuilder<DerivedValue>();

                if (_hasYear)
                    builder.Add(new DerivedValue(DerivedValue.Year, date.Year.ToString()));

                if (_hasMonth)
                    builder.Add(new DerivedValue(DerivedValue.Month, date.Month.ToString()));

                if (_hasDay)
                    builder.Add(new DerivedValue(DerivedValue.Day, date.Day.ToString()));

                return builder.ToImmutable();
            }
        }
    }
}
