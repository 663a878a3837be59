/*
 * Pairs a date format string with the culture format info used to apply it; only the format string
 * is written to JSON.
 */
using System.Globalization;
using Newtonsoft.Json;

namespace UiPath.Semantic.Activities.Models;

internal class SemaDateTimeFormatInfo
{
    public SemaDateTimeFormatInfo(string format, DateTimeFormatInfo formatInfo)
    {
        Format = format;
        FormatInfo = formatInfo;
    }

    public string Format { get; }

    [JsonIgnore] public DateTimeFormatInfo FormatInfo { get; }
}
