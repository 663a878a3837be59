/*
 * String, sequence and log-level helpers. ToLowerFirstChar normalizes resource kinds and types,
 * and GetResourceNumber gives the suffix that unique resource naming increments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Logging;

namespace UiPath.ResourceBuilder.Models.Helpers;

public static class Utils
{
    /// <summary>
    /// example returns Service
    /// input: Service/v1/Do
    /// </summary>
    /// <param name="apiVersion"></param>
    /// <returns></returns>
    public static string GetNamespace(this string apiVersion)
    {
        ArgumentNullException.ThrowIfNull(apiVersion);

        if (!apiVersion.Contains('/'))
        {
            throw new InvalidOperationException("Invalid api version format");
        }

        // Keeps the text before the first slash: "Service/v1/Do" gives "Service", and "/v1" gives
        // "".
        return apiVersion[..apiVersion.IndexOf('/')];
    }

    public static bool SequenceEquals<T>(IEnumerable<T> list1, IEnumerable<T> list2)
    {
        // The same instance counts as equal, including two nulls; one null alone counts as
        // unequal.
        if (ReferenceEquals(list1, list2)) return true;
        if (list1 == null || list2 == null) return false;
        return list1.SequenceEqual(list2);
    }

    public static string ToLowerFirstChar(this string str)
    {
        if (string.IsNullOrEmpty(str))
            return str;

        // Invariant casing keeps the result independent of culture: "QUEUE" becomes "qUEUE".
        return str.Length > 1
            ? char.ToLowerInvariant(str[0]) + str[1..]
            : str.ToLowerInvariant();
    }

    public static string ToUpperFirstChar(this string str)
    {
        if (string.IsNullOrEmpty(str))
            return str;

        return str.Length > 1
            ? char.ToUpperInvariant(str[0]) + str[1..]
            : str.ToUpperInvariant();
    }

    public static LogLevel GetLogLevelOrDefault(string logLevel, LogLevel defaultLogLevel)
    {
        if (logLevel == null)
            return defaultLogLevel;

        // LogLevel has no Verbose member, so that name maps to Trace; any other text parses
        // ignoring case, or falls back to the default.
        if (string.Equals(logLevel, "Verbose", StringComparison.OrdinalIgnoreCase))
        {
            return LogLevel.Trace;
        }

        return Enum.TryParse(logLevel, ignoreCase: true, out LogLevel parsedLogLevel)
            ? parsedLogLevel
            : defaultLogLevel;
    }

    /// <summary>
    /// Extracts the number after the last underscore in the resource name. <br/>
    /// For example, for "Process_1" it will return 1.
    /// </summary>
    public static int GetResourceNumber(this string resourceName)
    {
        // Match underscore followed by digits at the end of string
        Regex regex = new(@"_(\d+)$");
        var match = regex.Match(resourceName);

        // Only digits after a final underscore count: "Process_12" gives 12, while "Process" or
        // "Process_1a" give 0, as does a number too large for int.
        return match.Success && int.TryParse(match.Groups[1].Value, out int number)
            ? number
            : 0;
    }
}
