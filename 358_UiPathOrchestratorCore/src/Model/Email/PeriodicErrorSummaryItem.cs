using System;

namespace UiPath.Orchestrator.Core.Model.Email
{
    /// <summary>
    /// One listed error: when it was raised and its text.
    /// </summary>
    public class PeriodicErrorSummaryItem
    {
        public DateTime CreationTime { get; set; }
        public string Message { get; set; }
    }
}
