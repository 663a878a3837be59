using System;

namespace UiPath.Orchestrator.Core.Extensions;

public static class StringExtensions
{
    /// <summary>
    /// The absolute URI the text names, or null when it names none (null, empty or relative text).
    /// </summary>
    public static Uri TryCreateUri(this string value)
        => Uri.TryCreate(value, UriKind.Absolute, out var uri) ? uri : null;
}
