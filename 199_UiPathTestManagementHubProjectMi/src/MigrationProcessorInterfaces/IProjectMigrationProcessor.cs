using System.Threading.Tasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
public interface IProjectMigrationProcessor
{
    /// <summary>
    /// Runs one job, reporting errors and results through the shared context.
    /// </summary>
    Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext);
}
