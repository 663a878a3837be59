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

/// <summary>
/// One step closed over its own type, so that a pipeline resolves that step by asking for
/// IProjectMigrationProcessor&lt;ThatStep&gt;.
/// </summary>
public interface IProjectMigrationProcessor<TProcessor> : IProjectMigrationProcessor
{
}
