// Stand-in for the robot API's tracking record: what the executor reports as an activity of a
// running workflow changes state (the workflow instance, the activity and its instance, the file,
// the state: Executing before it runs, then Closed, Faulted or Canceled).
using System;

namespace UiPath.Models
{
    public interface ITrackRecord
    {
        Guid InstanceId { get; }

        string ActivityId { get; }

        string ActivityInstanceId { get; }

        string WorkflowFilePath { get; }

        string State { get; }

        bool IsBeforeExecuting { get; }

        bool IsClosed { get; }

        bool IsFaulted { get; }
    }

    [Serializable]
    public class TrackRecord : ITrackRecord
    {
        public const string ExecutingState = "Executing";
        public const string ClosedState = "Closed";
        public const string FaultedState = "Faulted";

        public Guid InstanceId { get; set; }

        public string ActivityId { get; set; }

        public string ActivityInstanceId { get; set; }

        public string ActivityName { get; set; }

        public string WorkflowFilePath { get; set; }

        public string State { get; set; }

        public DateTime EventTime { get; set; }

        public bool IsBeforeExecuting => State == ExecutingState;

        public bool IsClosed => State == ClosedState;

        public bool IsFaulted => State == FaultedState;
    }
}
