namespace UiPath.Core.Enums
{
    /// <summary>
    /// Lifecycle of a job; alerts treat Faulted and Successful as final outcomes.
    /// </summary>
    public enum JobState
    {
        Pending, Running, Canceling, Terminating, Faulted, Successful, Canceled
    }
}
