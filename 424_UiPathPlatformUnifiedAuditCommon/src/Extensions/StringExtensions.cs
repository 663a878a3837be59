/*
 * String checks where missing means null or empty, present is its opposite, and IsJson reports
 * whether the text parses as JSON.
 */
using System;
using System.Text.Json;

namespace UiPath.Platform.UnifiedAudit.Common.Core.Extensions;

public static class StringExtensions
{
    public static bool IsMissing(this string s)
    {
        return string.IsNullOrEmpty(s);
    }

    public static bool IsPresent(this string s)
    {
        return !IsMissing(s);
    }

    public static bool IsJson(this string s)
    {
        // Null or empty input returns false without attempting a parse.
        if (IsMissing(s))
        {
            return false;
        }

        try
        {
            // The parse only validates the text. Any exception, such as malformed JSON, returns
            // false instead of propagating.
            JsonDocument.Parse(s);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
}
