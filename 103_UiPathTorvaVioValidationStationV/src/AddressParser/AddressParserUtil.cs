/*
 * Helpers shared by the address matchers. SplitIntoParts turns text into word tokens for both data
 * names and input, AreSameString is the loose comparison every matcher uses, and IntervalOverlap
 * keeps one match from reusing another's tokens.
 */
using System.Collections.Immutable;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using UiPath.TorvaVio.Utils;
using Check = UiPath.TorvaVio.Utils.Check;

namespace UiPath.TorvaVio.ValidationStation.ValueParsing.AddressParser
{
    internal class AddressParserUtil
    {
        private static readonly Regex s_splitRegex = new Regex(@"(?:\s+|,|\*)", RegexOptions.IgnoreCase | RegexOptions.Compiled);
        private static readonly Regex s_poBoxRegex = new Regex(@"\bP\.?\s?O\.?\b", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        public static ImmutableArray<string> SplitIntoParts(string value)
        {
            // Dots are removed first, so "P.O." becomes "PO" and "St." becomes "St" before
            // splitting.
            value = value.Replace(".", string.Empty);
            // Splits on whitespace runs, commas and asterisks, trims leftover commas and
            // parentheses, and drops empty tokens; "Paris, (France)" gives ["Paris", "France"].
            return s_splitRegex.Split(value).Select(part => part.Trim(',', '(', ')')).Where(part => !string.IsNullOrEmpty(part))
                               .ToImmutableArray();
        }

        public static bool IsPoBox(string part)
        {
            return s_poBoxRegex.IsMatch(part);
        }

        public static bool AreSameString(string first, string second)
        {
            // Culture-invariant, ignoring case and nonspacing marks, so "Sao" equals "São" and
            // "PARIS" equals "Paris".
            return string.Compare(first, second, CultureInfo.InvariantCulture, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) == 0;
        }

        public static bool IntervalOverlap(int a1, int b1, int a2, int b2)
        {
            Check.Condition(a1 <= b1, "a1 must be <= b1");
            Check.Condition(a2 <= b2, "a2 must be <= b2");

            // The closed intervals [a1,b1] and [a2,b2] overlap when either start lies inside the
            // other; (2,3) with (3,4) overlaps, (0,1) with (2,2) does not.
            return a1 <= a2 && a2 <= b1 || a2 <= a1 && a1 <= b2;
        }
    }
}
