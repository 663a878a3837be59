/*
 * Thresholds for disabling a job trigger, one by failure count and one by days spent failing.
 */
namespace UiPath.Orchestrator.Core.Settings;

public class JobTriggerOptions
{
    public int TriggerDisableWhenFailedCount { get; set; }

    public int TriggerDisableWhenFailingSinceDays { get; set; }
}
