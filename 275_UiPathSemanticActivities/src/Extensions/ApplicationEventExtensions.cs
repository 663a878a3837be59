using UiPath.Semantic.Activities.Models;

namespace UiPath.Semantic.Activities.Extensions;

/// <summary>
/// Times of an application event that may be missing: a missing event, or one not ended yet, lasts no time.
/// </summary>
internal static class ApplicationEventExtensions
{
    /// <summary>The event's duration in seconds.</summary>
    public static double GetEventDuration(this IApplicationEvent? applicationEvent) =>
        applicationEvent?.EndTime is DateTime endTime ? (endTime - applicationEvent.StartTime).TotalSeconds : 0;

    public static DateTime GetStartTime(this IApplicationEvent applicationEvent) => applicationEvent.StartTime;
}
