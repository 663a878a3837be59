// The database migrations name the tables and the entities' columns through these names.
global using ProjectMigrationJob = UiPath.TestManagementHub.ProjectMigration.Domain.ProjectMigrationJobEntity;
global using ProjectMigrationAttachment = UiPath.TestManagementHub.ProjectMigration.Domain.ProjectMigrationAttachmentEntity;
global using ProjectMigrationStepLog = UiPath.TestManagementHub.ProjectMigration.Domain.ProjectMigrationStepLogEntity;
global using ObjectMigrationLog = UiPath.TestManagementHub.ProjectMigration.Domain.ObjectMigrationLogEntity;
global using AttachmentType = UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums.MigrationAttachmentType;

namespace UiPath.TestManagementHub.ProjectMigration.Persistence;

/// <summary>
/// The tables of the migration schema, under the names that the entities' [Table] attributes give.
/// </summary>
public static class TestManagementHubProjectMigrationContext
{
    public const string ProjectMigrationJobs = "ProjectMigrationJobs";
    public const string ProjectMigrationAttachments = "ProjectMigrationAttachments";
    public const string ProjectMigrationStepLog = "ProjectMigrationStepLog";
    public const string ObjectMigrationLog = "ObjectMigrationLog";
}
