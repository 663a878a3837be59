/*
 * Reactivates the imported project by sending an UpdateProject command with IsActive set to true.
 * The command goes through an IProjectService resolved from a new dependency-injection scope. The
 * call is wrapped in Retry.IfThrowsAsync, and Process logs any exception that still escapes
 * without rethrowing it. As a result, this step completes normally even when the update fails.
 */
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.ProjectMigration.Abstractions;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import
{
    public class UpdateProjectProcessor : ImportProcessorBase<UpdateProjectProcessor>, IProjectMigrationProcessor<UpdateProjectProcessor>
    {
        public UpdateProjectProcessor(IProjectImportUtilities<UpdateProjectProcessor> importUtilities) : base(importUtilities)
        {
        }
        protected override string _migrationStepName => nameof(UpdateProjectProcessor);

        public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
        {
            _logger.LogInformation("{MigrationStepName} started.", _migrationStepName);
            await _projectMigrationJobService.UpdateJobAsync(new() { Id = migrationJob.Id });
            try
            {
                await UpdateProjectAsync(migrationJob);
            }
            catch (Exception e)
            {
                // Unlike the other processors here, the error is only logged, and Process goes on
                // to log completion and return.
                _logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}", _migrationStepName, e.GetDetails());
            }

            _logger.LogInformation("{MigrationStepName} finished.", _migrationStepName);
        }

        private async Task UpdateProjectAsync(ProjectMigrationJobDto migrationJob)
        {
            // A new scope resolves IProjectService outside this processor's own scope.
            using var scope = _serviceScopeFactory.CreateScope();
            var projectService = scope.ServiceProvider.GetRequiredService<IProjectService>();
            // The command and its CorrelationId are created once, outside the retry, so every
            // attempt sends the same command with the same id.
            var updateCommand = new UpdateProject
            {
                Id = migrationJob.ProjectId,
                IsActive = true,
                CorrelationId = Guid.NewGuid()
            };

            await Retry.IfThrowsAsync(async () =>
            {
                await projectService.UpdateAsync(updateCommand);
            }, logger: _logger);
        }
    }
}
