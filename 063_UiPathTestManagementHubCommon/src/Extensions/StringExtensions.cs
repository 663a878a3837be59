using System;
using System.Globalization;

namespace UiPath.TestManagementHub.Common.Extensions;

public static class StringExtensions
{
    /// <summary>
    /// True when the text names a time zone that this machine knows (an IANA or a Windows id).
    /// </summary>
    public static bool IsValidTimeZone(this string timeZoneId)
        => !string.IsNullOrWhiteSpace(timeZoneId) && TimeZoneInfo.TryFindSystemTimeZoneById(timeZoneId, out _);

    /// <summary>
    /// The whole number the text holds; blank or non-numeric text gives 0.
    /// </summary>
    public static int ToInt(this string value)
        => int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number) ? number : 0;

    /// <summary>
    /// True for a number without a fractional part, such as "2" or "2.0"; false for "2.1" or text.
    /// </summary>
    public static bool IsWholeNumber(this string value)
        => decimal.TryParse(value, NumberStyles.Number, CultureInfo.InvariantCulture, out var number) && number % 1 == 0;

    /// <summary>
    /// True for an absolute http or https address.
    /// </summary>
    public static bool IsValidUrl(this string value)
        => Uri.TryCreate(value, UriKind.Absolute, out var uri) && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
}
