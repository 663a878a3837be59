/*
 * Pairs a settable allowed-to-run flag with an optional next allowed UTC time.
 */
namespace UiPath.Scheduler.Core.Schedules.Model;

public class ScheduledTimeValidationResult
{
    public bool IsAllowedToRun { get; set; }

    public DateTime? NextAllowedTimeUtc { get; set; }
}
