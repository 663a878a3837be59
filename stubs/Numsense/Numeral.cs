// Stand-in for the Numsense library: one numeral parser per language.
using System;
using System.Collections.Generic;

namespace Ploeh.Numsense.ObjectOriented
{
    public interface INumeralConverter
    {
        bool TryParse(string s, out int result);
    }

    public static class Numeral
    {
        public static INumeralConverter English { get; } = new EnglishNumeralConverter();
        public static INumeralConverter Bulgarian { get; } = new UnknownNumeralConverter();
        public static INumeralConverter Danish { get; } = new UnknownNumeralConverter();
        public static INumeralConverter Dutch { get; } = new UnknownNumeralConverter();
        public static INumeralConverter German { get; } = new UnknownNumeralConverter();
        public static INumeralConverter Polish { get; } = new UnknownNumeralConverter();
        public static INumeralConverter Portuguese { get; } = new UnknownNumeralConverter();
        public static INumeralConverter Romanian { get; } = new UnknownNumeralConverter();
        public static INumeralConverter Russian { get; } = new UnknownNumeralConverter();
        public static INumeralConverter Spanish { get; } = new UnknownNumeralConverter();
        public static INumeralConverter Swedish { get; } = new UnknownNumeralConverter();
    }

    /// <summary>A language whose numerals are not rebuilt here: no word is a number.</summary>
    internal sealed class UnknownNumeralConverter : INumeralConverter
    {
        public bool TryParse(string s, out int result)
        {
            result = 0;
            return false;
        }
    }

    /// <summary>
    /// English number words, any case, separated by spaces or hyphens, "and" ignored: "two hundred and
    /// forty-five" is 245. A value past int.MaxValue throws OverflowException.
    /// </summary>
    internal sealed class EnglishNumeralConverter : INumeralConverter
    {
        private static readonly Dictionary<string, int> s_units = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            {"zero", 0}, {"one", 1}, {"two", 2}, {"three", 3}, {"four", 4}, {"five", 5}, {"six", 6}, {"seven", 7},
            {"eight", 8}, {"nine", 9}, {"ten", 10}, {"eleven", 11}, {"twelve", 12}, {"thirteen", 13}, {"fourteen", 14},
            {"fifteen", 15}, {"sixteen", 16}, {"seventeen", 17}, {"eighteen", 18}, {"nineteen", 19}, {"twenty", 20},
            {"thirty", 30}, {"forty", 40}, {"fifty", 50}, {"sixty", 60}, {"seventy", 70}, {"eighty", 80}, {"ninety", 90}
        };

        private static readonly Dictionary<string, int> s_scales = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase)
        {
            {"thousand", 1000}, {"million", 1000000}, {"billion", 1000000000}
        };

        public bool TryParse(string s, out int result)
        {
            result = 0;
            if (string.IsNullOrWhiteSpace(s))
                return false;

            var words = s.Trim().Split(new[] { ' ', '-' }, StringSplitOptions.RemoveEmptyEntries);
            int total = 0, current = 0;
            var any = false;
            foreach (var word in words)
            {
                if (string.Equals(word, "and", StringComparison.OrdinalIgnoreCase))
                    continue;
                if (s_units.TryGetValue(word, out var unit))
                    current = checked(current + unit);
                else if (string.Equals(word, "hundred", StringComparison.OrdinalIgnoreCase))
                    current = checked((current == 0 ? 1 : current) * 100);
                else if (s_scales.TryGetValue(word, out var scale))
                {
                    total = checked(total + (current == 0 ? 1 : current) * scale);
                    current = 0;
                }
                else
                    return false;
                any = true;
            }

            if (!any)
                return false;
            result = checked(total + current);
            return true;
        }
    }
}
