/*
 * Small string helpers: a predicate-based index search, removal of a fixed set of formatting tags,
 * truncation with an ellipsis, line-ending normalization and copying into a SecureString. Each
 * method works on its own.
 */
using System.Security;

namespace UiPath.Shared.Extensions;

internal static class StringExtensions
{
    public static int IndexOf(this string input, Func<char, bool> predicate)
    {
        // Null input counts as no match and returns -1, the same as an unmatched search.
        if (input == null) return -1;

        for (int i = 0; i < input.Length; i++)
        {
            if (predicate(input[i])) return i;
        }

        return -1;
    }

    public static string CleanFormatting(this string input)
    {
        if (string.IsNullOrWhiteSpace(input))
        {
            return input;
        }

        // Only these exact lowercase tags are removed; tags with attributes or other casing stay
        // in the text.
        return input
            .Replace("<b>", string.Empty)
            .Replace("</b>", string.Empty)
            .Replace("<i>", string.Empty)
            .Replace("</i>", string.Empty)
            .Replace("<url>", string.Empty)
            .Replace("</url>", string.Empty);
    }

    public static string Truncate(
        this string value,
        int length)
    {
        if (value == null)
        {
            return null;
        }

        // For positive lengths the result never exceeds length, ellipsis included:
        // Truncate("hello", 3) gives "he…". A negative length falls through every branch and
        // returns the value unchanged.
        if (length == 0 || value == string.Empty)
        {
            return string.Empty;
        }
        else if (length == 1 && value.Length > 1)
        {
            return "…";
        }
        else if (length > 1 && value.Length > length)
        {
            return value.Substring(0, length - 1) + "…";
        }

        return value;
    }

    public static string NormalizeLineEndings(this string input)
    {
        return input.NormalizeLineEndings(Environment.NewLine);
    }

    public static string NormalizeLineEndings(this string input, string newLine)
    {
        // Unlike the other helpers here, null input throws instead of passing through.
        ArgumentNullException.ThrowIfNull(input);
        ArgumentNullException.ThrowIfNull(newLine);

        return input.ReplaceLineEndings(newLine);
    }

    public static SecureString ToSecure(this string value)
    {
        var secureString = new SecureString();
        // A null value throws NullReferenceException here.
        foreach (var c in value)
        {
            secureString.AppendChar(c);
        }

        return secureString;
    }
}
