namespace UiPath.ClipboardAI.Extensions;

internal static class StringExtensions
{
    /// <summary>
    /// Trims the <paramref name="input"/> and removes a single leading "--", "-" or "/" from it.
    /// </summary>
    /// <param name="input">The input string.</param>
    /// <returns>The trimmed <paramref name="input"/> without its leading parameter prefix, or null if <paramref name="input"/> is null.</returns>
    public static string? GetCommandLineParameter(this string? input)
    {
        return input?.Trim().RemoveSinglePrefix("--", "-", "/");
    }

    /// <summary>
    /// Removes only one of the <paramref name="prefixes"/> from starting the <paramref name="input"/>.
    /// </summary>
    /// <param name="input">The input string.</param>
    /// <param name="prefixes">The prefixes to be removed from start.</param>
    /// <returns>The <paramref name="input"/> without any of the <paramref name="prefixes"/> on start or the <paramref name="input"/>.</returns>
    public static string? RemoveSinglePrefix(this string? input, params string[] prefixes)
    {
        // Stops at the first prefix that matches, so order matters: "--" must come before "-" or
        // "--x" would become "-x".
        foreach (var prefix in prefixes)
        {
            var result = input.RemovePrefix(prefix);
            if (result != input)
            {
                return result;
            }
        }

        return input;
    }

    /// <summary>
    /// Removes the <paramref name="prefix"/> from starting the <paramref name="input"/> and return the <paramref name="input"/> otherwise.
    /// </summary>
    /// <param name="input">The input string.</param>
    /// <param name="prefix">The prefix to be removed from start.</param>
    /// <returns>The <paramref name="input"/> without any of the <paramref name="prefix"/> on start or the <paramref name="input"/>.</returns>
    public static string? RemovePrefix(this string? input, string prefix)
    {
        // Uses culture-sensitive StartsWith.
        return input?.StartsWith(prefix) == true
            ? input[prefix.Length..]
            : input;
    }
}
