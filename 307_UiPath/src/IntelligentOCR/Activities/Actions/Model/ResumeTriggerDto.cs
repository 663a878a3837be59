/*
 * Plain holder for a trigger type, an optional item id, an optional resume time and a message; it
 * has no logic.
 */
using System;
using UiPath.DocumentUnderstanding.Persistence;

namespace UiPath.IntelligentOCR.Activities.Actions.Model
{
    internal class ResumeTriggerDto
    {
        public JobTriggerType TriggerType { get; set; }
        public long? ItemId { get; set; }
        public DateTime? ResumeTime { get; set; }
        public string TriggerMessage { get; set; }
    }
}
