namespace UiPath.TestManagementHub.AISolutions.Abstractions.Enums
{
    /// <summary>
    /// Values start at 1, so a default of 0 is not a valid status.
    /// </summary>
    public enum ActivityStatus
    {
        NotStarted = 1,
        InProgress = 2,
        Processed = 3,
        Failed = 4,
        TokenLimitReached = 5,

        // Names the AI solutions service and its background task use for the states above: an
        // activity waits as Pending, ends as Completed (read back as Success), and a run whose
        // retries ran out is reported as a failure.
        Pending = NotStarted,
        Completed = Processed,
        Success = Processed,
        RetriesExceeded = Failed
    }
}
