/*
 * Holds a calendar name and an optional next UTC fire time.
 */
using System;

namespace UiPath.Orchestrator.Scheduling.Debugging
{
    public class QuartzTraceInfo
    {
        public string CalendarName { get; set; }

        public DateTime? NextFireTimeUtc { get; set; }
    }
}
