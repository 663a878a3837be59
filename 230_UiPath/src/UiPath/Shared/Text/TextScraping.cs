using System.Text;
using System.Text.RegularExpressions;
using RuntimeRectangle = System.Drawing.Rectangle;

namespace UiPath.Shared.Text;

internal static class TextScraping
{
    /// <summary>
    /// Get all the regions of a text based on a list of detected words.
    /// Used for highlighting the text parts.
    /// </summary>
    public static IEnumerable<RuntimeRectangle> GetTextRegions(
        string scrapedText,
        IReadOnlyList<IWordInfo> words,
        string toFind,
        CancellationToken cancellationToken)
    {
        // Missing or blank input yields no regions instead of throwing.
        if (string.IsNullOrWhiteSpace(scrapedText) ||
            words == null || words.Count == 0 ||
            string.IsNullOrWhiteSpace(toFind))
        {
            return Enumerable.Empty<RuntimeRectangle>();
        }

        // Variants are produced lazily. The first variant that finds any match wins, and later
        // variants are never built.
        MatchCollection matches = null;
        foreach (var variant in GetVariants(toFind))
        {
            // check if the pattern contains regex
            var safeVariant = ToRegExSafe(variant);
            matches = Regex.Matches(scrapedText, safeVariant);
            if (matches.Count != 0)
            {
                break;
            }

            if (variant == safeVariant)
            {
                // in this case variant was a regex-safe input, but, when trying it as a regex, it failed
                safeVariant = Regex.Escape(variant);
                matches = Regex.Matches(scrapedText, safeVariant);
                if (matches.Count != 0)
                {
                    break;
                }
            }
        }

        if (matches == null || matches.Count == 0)
        {
            return Enumerable.Empty<RuntimeRectangle>();
        }

        // One slot per match, indexed like matches. Slots that no word touches stay Empty and are
        // filtered out at the end.
        var results = new RuntimeRectangle[matches.Count];

        // Assumes scrapedText is the word texts in order, separated only by whitespace. Any other
        // separator misaligns every later word with the match indexes.
        int textPosition = 0;

        for (int i = 0; i < words.Count; i++)
        {
            // The index where the current word starts in scrapedText
            int wordStartIndex = textPosition;

            // Move textPosition forward by the length of the current word
            textPosition += words[i].Text.Length;

            // Spaces and empty strings are not matched because in OCR they're pretty common (not in Native)
            if (!string.IsNullOrWhiteSpace(words[i].Text))
            {
                for (int j = 0; j < matches.Count; j++)
                {
                    if (cancellationToken.IsCancellationRequested)
                    {
                        // Cancellation only ends the match loop for this word. The outer loop
                        // still walks every remaining word.
                        break;
                    }

                    Match match = matches[j];

                    // Check if current word's start position falls within the bounds of a match
                    if (wordStartIndex >= match.Index && wordStartIndex <= match.Index + match.Length)
                    {
                        // If a rectangle already exists for this match, union it with current word's rectangle
                        // Otherwise, initialize the rectangle with the current word's rectangle
                        results[j] = results[j] == RuntimeRectangle.Empty
                            ? words[i].Area
                            : RuntimeRectangle.Union(words[i].Area, results[j]);
                    }
                }
            }

            // Skip any spaces in the input text between the sentences or phrases
            while (textPosition < scrapedText.Length && char.IsWhiteSpace(scrapedText[textPosition]))
            {
                textPosition++;
            }
        }

        return results.Where(r => r != RuntimeRectangle.Empty);
    }

    /// <summary>
    /// The input is always yielded first, even when it is blank. Spaced variants follow only when
    /// they differ from the input, and Before and After are tried only if BeforeAndAfter changed
    /// something.
    /// </summary>
    internal static IEnumerable<string> GetVariants(string input)
    {
        var variants = new HashSet<string> { input };
        yield return input;

        // Matching the string as is is naive. We should also match it with different punctuation spacings,
        // because OCR removes spaces and separates words with extra spacing depending on the punctuation.
        if (string.IsNullOrWhiteSpace(input))
        {
            yield break;
        }

        var variant = ToPunctuationSeparated(input, PunctuationSpacings.BeforeAndAfter);
        if (variants.Add(variant))
        {
            yield return variant;

            variant = ToPunctuationSeparated(input, PunctuationSpacings.Before);
            if (variants.Add(variant))
            {
                yield return variant;
            }

            variant = ToPunctuationSeparated(input, PunctuationSpacings.After);
            if (variants.Add(variant))
            {
                yield return variant;
            }
        }
    }

    /// <summary>
    /// "a,b" becomes "a , b" with BeforeAndAfter, "a ,b" with Before and "a, b" with After. Spaces
    /// are added only next to letters or punctuation, so "1,2" is unchanged.
    /// </summary>
    internal static string ToPunctuationSeparated(string input, PunctuationSpacings type)
    {
        if (string.IsNullOrWhiteSpace(input))
        {
            return input;
        }

        var count = input.Count(char.IsPunctuation);
        if (count == 0)
        {
            return input;
        }

        var before = type.HasFlag(PunctuationSpacings.Before);
        var after = type.HasFlag(PunctuationSpacings.After);

        // At most two spaces are added per punctuation character.
        var sb = new StringBuilder(input.Length + (count * 2));
        for (var i = 0; i < input.Length; i++)
        {
            var current = input[i];
            var isPunctuation = char.IsPunctuation(current);

            var addSpaceBefore = isPunctuation && i > 0 && before;
            if (addSpaceBefore)
            {
                // Reads the built output rather than the input, so a space just added after the
                // previous punctuation is not doubled. For example, ",," becomes ", ,".
                var prev = sb[^1];
                if (char.IsPunctuation(prev) || char.IsLetter(prev))
                {
                    sb.Append(" ");
                }
            }

            sb.Append(current);

            var addSpaceAfter = isPunctuation && i < input.Length - 1 && after;
            if (addSpaceAfter)
            {
                var next = input[i + 1];
                if (char.IsPunctuation(next) || char.IsLetter(next))
                {
                    sb.Append(" ");
                }
            }
        }

        return sb.ToString();
    }

    /// <summary>
    /// Checks whether the given string is a valid regex and, if not, it converts it to a regex-able string
    /// </summary>
    private static string ToRegExSafe(this string input)
    {
        if (string.IsNullOrWhiteSpace(input))
        {
            return string.Empty;
        }

        try
        {
            // Matching against an empty string only forces the pattern to parse. Invalid syntax
            // throws, which leads to the escaped form.
            _ = Regex.Matches(string.Empty, input);
            return input;
        }
        catch
        {
            return Regex.Escape(input);
        }
    }

    [Flags]
    internal enum PunctuationSpacings
    {
        Before = 1,

        After = 2,

        BeforeAndAfter = Before | After
    }
}
