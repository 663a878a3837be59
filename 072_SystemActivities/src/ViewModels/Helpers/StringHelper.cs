/*
 * Formats strings without letting formatting errors escape. SafeFormat tries string.Format first.
 * On a FormatException, it retries with missing arguments padded by the text "(undefined)". Any
 * other failure, including a failed retry, returns the format string unchanged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Activities.ViewModels.Helpers;

internal static class StringHelper
{
    /// <summary>
    /// Captures the digits after an opening brace that is not preceded by another brace. For
    /// example, "{2}" yields 2 while "{{2}" is skipped. The five-second timeout bounds each match.
    /// </summary>
    private static readonly Regex PlaceHolderRegex = new (@"(?<!{){(?<ParameterIndex>\d+)", RegexOptions.Compiled, TimeSpan.FromSeconds(5));

    public static string SafeFormat(this string format, params object[] parameters)
    {
        try
        {
            return string.Format(format, parameters);
        }
        catch (FormatException)
        {
            try
            {
                return SafeFormatInternal(format, parameters);
            }
            catch (Exception)
            {
                return format;
            }
        }
        catch (Exception)
        {
            // We must guarantee that the label will be returned even if formatting exceptions are thrown.
            return format;
        }
    }

    private static string SafeFormatInternal(string format, params object[] parameters)
    {
        if (parameters == null)
        {
            // A null array counts as no arguments, so Length and Concat below work.
            parameters = Array.Empty<object>();
        }

        IEnumerable<object> extraParameters = Enumerable.Empty<object>();
        var maxIndex = -1;

        void AddExtraParameters()
        {
            // Padding is needed only when the largest index reaches the argument count. For
            // example, two arguments with "{3}" give maxIndex 3, so two "(undefined)" values fill
            // indexes 2 and 3.
            if (maxIndex < parameters.Length)
            {
                return;
            }

            var extraParametersCount = maxIndex - parameters.Length + 1;
            extraParameters = Enumerable.Repeat("(undefined)", extraParametersCount);
        }

        foreach (var match in PlaceHolderRegex.Matches(format))
        {
            // TryParse skips digit runs too long for an int.
            if (int.TryParse(((Match)match).Groups["ParameterIndex"].Value, out var parameterIndex))
            {
                maxIndex = Math.Max(maxIndex, parameterIndex);
            }
        }

        AddExtraParameters();

        // A malformed format can still throw here; SafeFormat then returns the
        // format.
        return string.Format(format, parameters.Concat(extraParameters).ToArray());
    }
}
