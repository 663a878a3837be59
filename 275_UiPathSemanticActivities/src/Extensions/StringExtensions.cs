/*
 * Text helpers for names, command-line arguments, matching and splitting. TryToUserFriendlyName
 * feeds input through the private ToPascalCase and then three spacing regexes in order, each
 * step's output feeding the next. The public GetFirstLine wraps the private line scanner and
 * reports in FirstLineText whether anything was cut. The compiled regexes and default separators
 * are static and shared by all calls.
 */
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;

using UiPath.UIAutomationNext.Extensions;

namespace UiPath.Semantic.Activities.Extensions
{
    internal static class StringExtensions
    {
        /// <summary>
        /// Default separators for ContainsValueBySeparator: space, hyphen, underscore and dot.
        /// </summary>
        private static readonly char[] s_defaultSeparators = { ' ', '-', '_', '.' };

        /// <summary>
        /// Spacing rules used after ToPascalCase: lowercase then uppercase, letter then digit, and
        /// digit then letter each get a space between the pair.
        /// </summary>
        private static readonly Regex s_isLetter = new(@"[a-z][A-Z]", RegexOptions.Compiled);
        private static readonly Regex s_isNumberAfterLetter = new(@"[a-zA-Z][0-9]", RegexOptions.Compiled);
        private static readonly Regex s_isNumberBeforeLetter = new(@"[0-9][a-zA-Z]", RegexOptions.Compiled);
        private static readonly Regex s_invalidCharsRgx = new(@"[^_a-zA-Z0-9]", RegexOptions.Compiled);
        /// <summary>
        /// Zero-width match after each whitespace character, so replacing it inserts an underscore
        /// word break; the whitespace itself is then removed by s_invalidCharsRgx.
        /// </summary>
        private static readonly Regex s_whiteSpace = new(@"(?<=\s)", RegexOptions.Compiled);
        private static readonly Regex s_startsWithLowerCaseChar = new(@"^[a-z]", RegexOptions.Compiled);
        /// <summary>
        /// A word that is all capitals and digits after its first letter is lowercased after that
        /// letter, so ABC becomes Abc.
        /// </summary>
        private static readonly Regex s_firstCharFollowedByUpperCasesOnly = new(@"(?<=[A-Z])[A-Z0-9]+$", RegexOptions.Compiled);
        private static readonly Regex s_lowerCaseNextToNumber = new(@"(?<=[0-9])[a-z]", RegexOptions.Compiled);
        /// <summary>
        /// Lowercases inner acronym capitals that run into a new word or a digit: in HTMLParser the
        /// lazy run grows to TML, which is followed by Pa, giving HtmlParser.
        /// </summary>
        private static readonly Regex s_upperCaseInside = new(@"(?<=[A-Z])[A-Z]+?((?=[A-Z][a-z])|(?=[0-9]))", RegexOptions.Compiled);

        /// <summary>
        /// Collapses every run of spaces, tabs and line breaks into one space. Leading whitespace
        /// is dropped, but one trailing space can remain. Null or empty input is returned as is.
        /// </summary>
        /// <summary>
        /// The environment that an identity issuer (its address) belongs to: alpha, staging or local machine ones by
        /// their host, any other the production one; null without an issuer.
        /// </summary>
        public static UiPath.Semantic.Activities.Enums.EnvironmentVersion? GetEnvironmentVersion(this string issuer)
        {
            // Blank issuers have no environment.
            if (string.IsNullOrWhiteSpace(issuer))
            {
                return null;
            }

            // A value that is not an absolute URI is checked as if it were the host itself.
            var host = Uri.TryCreate(issuer, UriKind.Absolute, out var uri) ? uri.Host : issuer;
            if (host.StartsWith("alpha", StringComparison.OrdinalIgnoreCase))
                return UiPath.Semantic.Activities.Enums.EnvironmentVersion.Alpha;
            if (host.StartsWith("staging", StringComparison.OrdinalIgnoreCase))
                return UiPath.Semantic.Activities.Enums.EnvironmentVersion.Staging;
            if (host.Equals("localhost", StringComparison.OrdinalIgnoreCase))
                return UiPath.Semantic.Activities.Enums.EnvironmentVersion.Local;
            return UiPath.Semantic.Activities.Enums.EnvironmentVersion.Production;
        }

        /// <summary>Whether the file holds a table of cells rather than pages (a spreadsheet or a CSV file).</summary>
        public static bool IsTableBasedFile(this string path) =>
            System.IO.Path.GetExtension(path ?? string.Empty).ToLowerInvariant() is ".csv" or ".xls" or ".xlsx" or ".xlsm" or ".xlsb";

        public static string FormatValue(this string input)
        {
            if (string.IsNullOrEmpty(input))
            {
                return input;
            }

            var result = new StringBuilder();
            foreach (var c in input)
            {
                if (c is ' ' or '\t' or '\r' or '\n')
                {
                    // Leading whitespace adds nothing because result is still empty, and a run of
                    // whitespace adds one space because the last character is already a space.
                    if (result.Length > 0 && result[^1] != ' ')
                        result.Append(' ');
                }
                else
                {
                    result.Append(c);
                }
            }

            return result.ToString();
        }

        public static string GetCommandLineParameter(this string input)
        {
            if (input is null) return null;
            // Only one prefix is removed and the longer one is tried first, so --name and /name
            // give name while ---name gives -name.
            return input.Trim().RemoveSinglePrefix("--", "-", "/");
        }

        public static string RemoveSinglePrefix(this string input, params string[] prefixes)
        {
            foreach (var prefix in prefixes)
            {
                var ret = input.RemovePrefix(prefix);
                if (ret != input)
                {
                    return ret;
                }
            }

            return input;
        }

        public static string RemovePrefix(this string input, string prefix) => input?.StartsWith(prefix) == true ? input.Substring(prefix.Length) : input;

        public static string RemoveSuffix(this string input, string suffix) => input?.EndsWith(suffix) == true ? input.Substring(0, input.Length - suffix.Length) : input;

        /// <summary>
        /// Get a non-ramdomized hashcode for string items array.
        /// </summary>
        public static int GetStringArrayHashCode(this IEnumerable<string> values) => string.Join(", ", values.OrderBy(s => s)).GetNonRandomizedHashCode();

        public static bool ContainsValueBySeparator(this string input, string value, bool caseSensitive = false)
        {
            return input.ContainsValueBySeparator(value, caseSensitive, s_defaultSeparators);
        }

        public static bool ContainsValueBySeparator(this string input, string value, bool caseSensitive, params char[] separators)
        {
            if (string.IsNullOrWhiteSpace(input) || string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            // Case-sensitive matching uses the current culture; otherwise the comparison is
            // ordinal and ignores case.
            var sc = caseSensitive
                ? StringComparison.CurrentCulture
                : StringComparison.OrdinalIgnoreCase;

            // obviously there is a match if they are identical
            if (input.Equals(value, sc))
            {
                return true;
            }

            // is value even a substring
            if (input.IndexOf(value, sc) == -1)
            {
                return false;
            }

            foreach (var separator in separators)
            {
                var sep = separator.ToString();
                // The value must touch a separator on each side that is not a string end: with
                // input foo-bar, value bar matches through the -bar ending, while foobar does not
                // match.
                if (input.StartsWith(value + sep, sc)
                    || input.EndsWith(sep + value, sc)
                    || input.IndexOf(sep + value + sep, sc) != -1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// HasEllipsis is set whenever the returned text differs from the input, which also happens
        /// when only leading blank lines were dropped and no ellipsis was added.
        /// </summary>
        public static FirstLineText GetFirstLine(this string input, bool putEllipsis = true, bool replaceNewline = true)
        {
            // Without replaceNewline the text stays whole; with it, it is cut to its first non-blank line.
            if (!replaceNewline)
            {
                return new FirstLineText(input, false);
            }

            var text = GetFirstLine(input, true, putEllipsis, 0);
            return new FirstLineText(text, text != input);
        }

        /// <summary>
        /// Returns the first non-blank line when ignoreEmptyLines is set, with the ellipsis only
        /// when characters follow its break; if no such line ends in a break, the text after the
        /// last break is returned.
        /// </summary>
        private static string GetFirstLine(string input, bool ignoreEmptyLines, bool addEllipsis, int _)
        {
            if (input.IsNullOrEmpty())
            {
                return input;
            }

            var lastNewLineChar = 0;
            var ellipsis = addEllipsis ? "…" : string.Empty;

            for (var i = 0; i < input.Length; ++i)
            {
                if (input[i] != '\n'
                    && input[i] != '\r')
                {
                    continue;
                }

                var firstLine = input[lastNewLineChar..i];
                lastNewLineChar = i + 1;
                if (!ignoreEmptyLines || !string.IsNullOrWhiteSpace(firstLine))
                {
                    // abc\r\ndef gives abc…, while abc\n gives abc because the break is the last
                    // character.
                    return i < input.Length - 1
                        ? firstLine + ellipsis
                        : firstLine;
                }
            }

            return lastNewLineChar > 0
                ? input[lastNewLineChar..]
                : input;
        }

        /// <summary>
        /// Converts a string to a valid user-friendly name
        /// </summary>
        public static bool TryToUserFriendlyName(this string input, out string result)
        {
            try
            {
                result = input;
                if (string.IsNullOrWhiteSpace(input))
                {
                    return false;
                }

                // For example, HTMLParser becomes HtmlParser here and Html parser after the first
                // spacing rule, and page2 becomes Page2 and then Page 2.
                result = input.ToPascalCase();

                result = s_isLetter
                    .Replace(result, m => $"{m.Value[0]} {char.ToLower(m.Value[1])}");

                result = s_isNumberAfterLetter
                    .Replace(result, m => $"{m.Value[0]} {m.Value[1]}");

                result = s_isNumberBeforeLetter
                    .Replace(result, m => $"{m.Value[0]} {char.ToLower(m.Value[1])}");

                // The cleaning can leave nothing, for example for input made only of symbols, and
                // that reports failure.
                return !string.IsNullOrWhiteSpace(result);
            }
            catch (Exception e)
            {
                e.Trace(TraceEventType.Error);
                result = null;
                return false;
            }
        }

        public static bool HasOnlyOneInstanceOf(this string input, string text)
        {
            // Overlapping matches count separately: aa occurs in aaa at 0 and at 1, so the result
            // is false.
            var firstIndex = input.IndexOf(text);
            if (firstIndex == -1)
            {
                return false;
            }

            return firstIndex == input.LastIndexOf(text);
        }

        /// <summary>
        /// Keeps only ASCII letters, digits and underscores, splits into words at underscores and
        /// former whitespace, capitalizes each word and normalizes capitals inside it before
        /// joining: hello world_2x becomes HelloWorld2X.
        /// </summary>
        private static string ToPascalCase(this string input)
        {
            if (string.IsNullOrWhiteSpace(input))
            {
                return input;
            }

            return string.Join(string.Empty,
                s_invalidCharsRgx.Replace(s_whiteSpace.Replace(input, "_"), string.Empty)
                                 .Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries)
                                 .Select(w => s_startsWithLowerCaseChar.Replace(w, m => m.Value.ToUpper()))
                                 .Select(w => s_firstCharFollowedByUpperCasesOnly.Replace(w, m => m.Value.ToLower()))
                                 .Select(w => s_lowerCaseNextToNumber.Replace(w, m => m.Value.ToUpper()))
                                 .Select(w => s_upperCaseInside.Replace(w, m => m.Value.ToLower()))
                                 .ToArray());
        }

        /// <summary>
        /// Yields prefixes in growing order for Left2Right, ending with the whole text, or
        /// shrinking order for Right2Left, starting with it. With a space separator, a b c gives a,
        /// a b, a b c or a b c, a b, a. A null splitBy halves instead: abcdefgh gives abcd, abcdef,
        /// abcdefg, abcdefgh or abcdefgh, abcd, ab.
        /// </summary>
        public static IEnumerable<string> GetNextSourceText(this string fullSourceText, GenerateSourceDirection direction, char? splitBy = ' ')
        {
            if (fullSourceText.IsNullOrEmpty())
            {
                yield break;
            }

            if (direction == GenerateSourceDirection.Right2Left)
            {
                yield return fullSourceText;
            }

            if (splitBy != null)
            {
                var splitChar = splitBy.Value;
                var pos = direction == GenerateSourceDirection.Left2Right ? 0 : fullSourceText.Length - 1;
                var offset = direction == GenerateSourceDirection.Left2Right ? 1 : -1;
                // lastCharIndex starts one step before the first position, so a separator at the
                // very start or end of the scan is not taken as a split.
                var lastCharIndex = pos - offset;

                while (pos >= 0 && pos < fullSourceText.Length)
                {
                    if (fullSourceText[pos] == splitChar)
                    {
                        // A separator right after the previous one in scan order yields nothing,
                        // so a run of separators gives one prefix, which never includes the
                        // separator.
                        if (pos - offset != lastCharIndex)
                        {
                            yield return fullSourceText[..pos];
                        }

                        lastCharIndex = pos;
                    }

                    pos += offset;
                }
            }
            else
            {
                var offset = 0;
                var pos = fullSourceText.Length - 1;
                // Left2Right moves the lower bound past each midpoint and Right2Left the upper
                // bound below it; a one-character text yields nothing here.
                while (offset < pos)
                {
                    var middlePos = (offset + pos) / 2;
                    yield return fullSourceText[..(middlePos + 1)];
                    if (direction == GenerateSourceDirection.Left2Right)
                    {
                        offset = middlePos + 1;
                    }
                    else
                    {
                        pos = middlePos - 1;
                    }
                }
            }

            if (direction == GenerateSourceDirection.Left2Right)
            {
                yield return fullSourceText;
            }
        }

        public static IEnumerable<string> Chunk(this string input, int chunkSize)
        {
            // Because this is an iterator, the check and its exception only happen when
            // enumeration starts, not at the call.
            if (chunkSize < 1)
            {
                throw new ArgumentOutOfRangeException();
            }

            if (input.IsNullOrEmpty())
            {
                yield break;
            }

            var i = 0;
            while (i < input.Length)
            {
                // The last chunk holds the remainder: abcde in chunks of 2 gives ab, cd and e.
                var countToTake = Math.Min(chunkSize, input.Length - i);
                yield return input.Substring(i, countToTake);
                i += chunkSize;
            }
        }
    }

    /// <summary>
    /// A text cut to its first line, and whether something was cut off; it stands for its text where a string is
    /// expected.
    /// </summary>
    internal class FirstLineText
    {
        public FirstLineText(string text, bool hasEllipsis)
        {
            Text = text;
            HasEllipsis = hasEllipsis;
        }

        public string Text { get; }

        public bool HasEllipsis { get; }

        /// <summary>
        /// A null FirstLineText converts to a null string.
        /// </summary>
        public static implicit operator string(FirstLineText firstLine) => firstLine?.Text;

        public override string ToString() => Text;
    }
}
