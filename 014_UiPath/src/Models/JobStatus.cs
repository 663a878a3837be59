/*
 * A status snapshot of a job. Clone copies it field by field, and since the members are strings, a
 * Guid and an enum, the copy shares nothing that can be changed.
 */
using System;


namespace UiPath.Models
{
    public class JobStatus
    {
        public JobStatus Clone()
        {
            var clone = (JobStatus) MemberwiseClone();
            return clone;
        }
        public ExecutionStatus ExecutionStatus { get; set; }

        public string CompletedResult { get; set; }

        public string ExecutionPoint { get; set; }

        public Guid ExecutingRobotId { get; set; }

        public string AdditionalInfo { get; set; }
    }
}
