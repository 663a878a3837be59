namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

/// <summary>
/// Outcome recorded per step or object in the migration logs.
/// </summary>
public enum MigrationStatus
{
    None = 0,
    Started = 1,
    Imported = 2,
    Skipped = 3,
    Failed = 4,
    Finished = 5,
    /// <summary>
    /// A step or object stopped by an error part way; not final, so a retry runs it again.
    /// </summary>
    Aborted = 6,
    // other names the migration steps give the same states
    Pending = Started,
    InProgress = Started,
    Completed = Finished,
    Succeeded = Finished,
    Success = Finished,
    Done = Finished,
    Error = Failed,
    InProgressWithErrors = Aborted
}
