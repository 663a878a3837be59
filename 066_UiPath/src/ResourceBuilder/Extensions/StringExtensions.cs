/*
 * String helpers: length capping, turning free text into a NuGet-style package id, and
 * null-tolerant case-insensitive equality.
 */
using System;
using System.Text;

namespace UiPath.ResourceBuilder.Extensions;

public static class StringExtensions
{
    /// <summary>
    /// Returns null for null and the string unchanged when it fits; a negative maxLength throws for
    /// any non-null string.
    /// </summary>
    public static string Truncate(this string str, int maxLength)
    {
        if (str == null)
        {
            return null;
        }

        if (str.Length > maxLength)
        {
            return str[..maxLength];
        }

        return str;
    }

    /// <summary>
    /// Traced: "  My Pkg!! -- v2 " becomes "My.Pkg__.--.v2" after character replacement,
    /// "My.Pkg__.-.v2" after collapsing dashes, then "My.Pkg__.v2" once "-." is folded and dots
    /// collapse; packageName must be non-null.
    /// </summary>
    public static string SanitizeNuGetPackageName(this string packageName)
    {
        var sb = new StringBuilder(packageName.Trim());

        ReplaceChars(char.IsWhiteSpace, '.');
        ReplaceChars(c => !char.IsLetterOrDigit(c) && c != '.' && c != '-', '_');

        string ReplaceMultipleCharsIntoSingle(string input, char c)
        {
            var newStr = new StringBuilder();
            for (var i = 0; i < input.Length; i++)
            {
                // Keeps a character unless it is c and the next is the same, so each run of c
                // shrinks to one.
                if (i == input.Length - 1 || input[i] != c || input[i + 1] != input[i]) // check chars array bounds
                {
                    newStr.Append(input[i]);
                }
            }

            return newStr.ToString();
        }

        packageName = sb.ToString().Trim('.', '-');

        packageName = ReplaceMultipleCharsIntoSingle(packageName, '-');
        packageName = packageName.Replace("-.", ".");
        packageName = packageName.Replace(".-", ".");
        packageName = ReplaceMultipleCharsIntoSingle(packageName, '.');
        // Input made only of separators trims to empty; "_" keeps the result non-empty.
        if (packageName == string.Empty)
        {
            packageName = "_";
        }

        return packageName;

        void ReplaceChars(Func<char, bool> predicate, char newChar)
        {
            for (var i = 0; i < sb.Length; i++)
            {
                if (predicate(sb[i]))
                {
                    sb[i] = newChar;
                }
            }
        }
    }

    public static bool InvariantEquals(this string input, string value)
    {
        if (input == null && value == null)
        {
            return true;
        }

        if (input == null || value == null)
        {
            return false;
        }

        // Ordinal ignore-case, not culture-sensitive; two nulls count as equal.
        return input.Equals(value, StringComparison.OrdinalIgnoreCase);
    }
}
