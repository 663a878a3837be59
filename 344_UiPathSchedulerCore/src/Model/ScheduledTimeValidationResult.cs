/*
 * Mutable result telling whether a run is allowed, plus an optional next allowed UTC time.
 */
using System;

namespace UiPath.Scheduler.Core.Model;

#region Package UiPath.Scheduler.Core.Schedulers.Cron

public class ScheduledTimeValidationResult
{
    public bool IsAllowedToRun { get; set; }

    public DateTime? NextAllowedTimeUtc { get; set; }
}

#endregion
