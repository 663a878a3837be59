using System.Runtime.CompilerServices;

namespace UiPath.Shared.Text;

internal static class TextMatcher
{
    /// <summary>
    /// Checks if the specified text matches the given wildcard pattern.
    /// </summary>
    /// <param name="pattern">The wildcard pattern to match against. Wildcards can be '*' (matches zero or more characters) and '?' (matches exactly one character).</param>
    /// <param name="text">The text to be matched against the wildcard pattern.</param>
    /// <returns>True if the text matches the wildcard pattern; otherwise, false.</returns>
    public static bool IsWildcardMatch(
        string pattern,
        string text,
        bool normalizeNewLines = true,
        bool caseSensitive = false)
    {
        // An empty pattern matches only null or empty text.
        if (pattern.IsNullOrEmpty())
        {
            return text.IsNullOrEmpty();
        }

        // Only '*' is counted. A pattern made of '?' characters falls through and still needs text
        // of the same length.
        var wildcardLength = pattern.Count(c => c == '*');

        // if the pattern contains only wildcards, then it will always match
        if (pattern.Length == wildcardLength)
        {
            return true;
        }

        if (text.IsNullOrEmpty())
        {
            return false;
        }

        // Normalizing can shorten both strings, so the end indexes are taken only after this step.
        if (normalizeNewLines)
        {
            pattern = NormalizeNewLines(pattern);
            text = NormalizeNewLines(text);
        }

        if (!caseSensitive)
        {
            pattern = pattern.ToLowerInvariant();
            text = text.ToLowerInvariant();
        }

        int beginPattern = 0;
        int beginText = 0;
        int endPattern = pattern.Length - 1;
        int endText = text.Length - 1;

        // Matches the literal prefix left to right, stopping at the first '*'.
        if (pattern[beginPattern] != '*') // no wildcard from beginning
        {
            for (; beginPattern <= endPattern && beginText <= endText && pattern[beginPattern] != '*'; beginPattern++, beginText++)
                if (!MatchChars(pattern[beginPattern], text[beginText]))
                    return false;
        }

        // Matches the literal suffix from the right. Afterwards, any remaining pattern must start
        // and end with '*'.
        if (pattern[endPattern] != '*') // no wildcards from end
        {
            for (; beginPattern <= endPattern && beginText <= endText && pattern[endPattern] != '*'; endPattern--, endText--)
                if (!MatchChars(pattern[endPattern], text[endText]))
                    return false;
        }

        if (beginPattern > endPattern)
        {
            // only pattern remained from text, if text remained -> failure
            return beginText > endText;
        }

        // execution reach here if there are wildcards in the middle and parts between are matching
        // now it's time to match the wildcard sections

        if (pattern[beginPattern] != '*' || pattern[endPattern] != '*') // a wildcard remained
            return false;

        while (beginPattern <= endPattern)
        {
            // skipping pattern wildcards
            while (beginPattern <= endPattern && pattern[beginPattern] == '*')
                beginPattern++;

            if (beginPattern > endPattern)
                break;

            // Each literal segment between stars is found with a KMP scan of the remaining text.
            // The leftmost occurrence is taken because later segments only need some position
            // after it.
            var wildcardPatternLength = 0;

            while (pattern[beginPattern + wildcardPatternLength] != '*') // find out where is the next wildcard
                wildcardPatternLength++;

            var prefixFunction = new int[wildcardPatternLength];
            ComputePrefixFunction(prefixFunction, pattern, beginPattern, wildcardPatternLength);

            var j = -1;
            var isMatch = false;

            for (; beginText <= endText; beginText++)
            {
                while (j > -1 && !MatchChars(pattern[beginPattern + j + 1], text[beginText]))
                    j = prefixFunction[j];

                if (MatchChars(pattern[beginPattern + j + 1], text[beginText]))
                    j++;

                if (j == wildcardPatternLength - 1)
                {
                    isMatch = true;
                    break;
                }
            }

            if (isMatch == false)
                return false;

            // now continue searching for the next occurence of the wildcard pattern
            beginPattern += wildcardPatternLength;
            // Moves past the last matched character so the next segment cannot overlap this one.
            beginText++;
        }

        return true;
    }

    public static string NormalizeNewLines(string input)
    {
        return input?.Replace("\r\n", "\n").Replace("\r", "\n");
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static bool MatchChars(char c1, char c2)
    {
        return (c1 == '?') || (c1 == c2);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    private static bool MatchCharsPrefix(char c1, char c2)
    {
        // Treats '?' on either side as a match. This is used only when the pattern is compared
        // with itself to build the prefix table.
        return (c1 == '?') || (c2 == '?') || (c1 == c2);
    }

    /// <summary>
    /// pi[q] is the end index of the longest proper prefix that is also a suffix ending at q, or -1
    /// if there is none.
    /// </summary>
    private static void ComputePrefixFunction(int[] pi, string pattern, int beginPattern, int patternLen)
    {
        var k = -1;
        pi[0] = k;

        for (var q = 1; q < patternLen; q++)
        {
            while (k > -1 && !MatchCharsPrefix(pattern[beginPattern + k + 1], pattern[beginPattern + q]))
                k = pi[k];

            if (MatchCharsPrefix(pattern[beginPattern + q], pattern[beginPattern + k + 1]))
                k++;

            pi[q] = k;
        }
    }
}
