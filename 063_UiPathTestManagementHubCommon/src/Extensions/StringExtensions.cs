using System;

namespace UiPath.TestManagementHub.Common.Extensions;

public static class StringExtensions
{
    /// <summary>
    /// True when the text names a time zone that this machine knows (an IANA or a Windows id).
    /// </summary>
    public static bool IsValidTimeZone(this string timeZoneId)
        => !string.IsNullOrWhiteSpace(timeZoneId) && TimeZoneInfo.TryFindSystemTimeZoneById(timeZoneId, out _);
}
