namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;

/// <summary>
/// Job lifecycle; Completed, Failed and Cancelled are final states, and None marks "not set" in
/// update commands.
/// </summary>
public enum MigrationJobStatus
{
    None = 0,
    Created = 1,
    /// <summary>
    /// The files of the migration package are being uploaded
    /// </summary>
    Uploading = 2,
    /// <summary>
    /// The migration package is uploaded and can be queued for processing
    /// </summary>
    Ready = 3,
    /// <summary>
    /// The migration package has been enqueued for processing
    /// </summary>
    Queued = 4,
    /// <summary>
    /// The migration package is being processed
    /// </summary>
    Processing = 5,
    /// <summary>
    /// The migration package was processed successfully
    /// </summary>
    Completed = 6,
    Failed = 7,
    Cancelled = 8,
    // the stages a running job reports
    ExportInProgress = 9,
    TestSetsExportInProgress = 10,
    ExportAttachments = 11,
    ImportingTestingProject = 12,
    ImportingTestCases = 13,
    Completing = 14,
    // the ends of a job after it completed
    Downloaded = 15,
    Expired = 16,
    // the outcome an import summary names
    Complete_With_Success = 17,
    Complete_With_Errors = 18,
    // other names the migration code gives the same states
    Started = Processing,
    Running = Processing,
    InProgress = Processing,
    ProcessingEntity = Processing,
    Succeeded = Completed
}
