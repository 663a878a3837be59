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
        TokenLimitReached = 5
    }
}
