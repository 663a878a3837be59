namespace UiPath.Core.Enums
{
    /// <summary>
    /// Lifecycle of a job; alerts treat Faulted and Successful as final outcomes.
    /// </summary>
    public enum JobState
    {
        Pending, Running, Canceling, Terminating, Faulted, Successful, Canceled,

        // The names that the robot's side and the commands manager use for the same states.
        Stopping = Canceling, Stopped = Canceled
    }
}
