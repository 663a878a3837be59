using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.ProjectMigration;

/// <summary>
/// Marks an operation as part of a project export or import, and keeps the job it runs for.
/// </summary>
public static class ProjectMigrationOperationContextExtensions
{
    public const string ProjectMigrationJobKey = "ProjectMigrationJob";

    public static OperationContext WithProjectMigration(this OperationContext context, bool isInProgress = true) =>
        isInProgress ? context.WithProjectMigrationContext() : context;

    public static OperationContext WithProjectMigrationJob(this OperationContext context, ProjectMigrationJobDto job)
    {
        context.ContextData[ProjectMigrationJobKey] = job;
        return context;
    }
}
