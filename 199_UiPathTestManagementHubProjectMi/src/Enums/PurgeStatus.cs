namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

/// <summary>
/// Numbering starts at 1, so a default value of 0 matches no member; Purged takes 3 implicitly.
/// </summary>
public enum PurgeStatus
{
    /// <summary>
    /// This indicates the job is waiting to be purged
    /// </summary>
    NotPurged = 1,
    /// <summary>
    /// This indicates the job is being purged
    /// </summary>
    Purging = 2,
    /// <summary>
    /// This indicates the job has been purged
    /// </summary>
    Purged,
    // other names the purge steps give the same states
    None = NotPurged,
    NotStarted = NotPurged,
    Waiting = Purging,
    InProgress = Purging,
    Completed = Purged
}
