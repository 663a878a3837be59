/*
 * Imports requirements from the migration package's JSON files into the target project. Process
 * marks the job in progress, gathers the files under "objects/requirements" and hands them to
 * ImportRequirementsAsync, which walks them one at a time, wrapping each in a step log. Each
 * requirement in a file is checked, created through IRequirementService, and given its own object
 * migration log. When a requirement is created, its old and new ids are stored for later steps. A
 * failure inside one requirement is recorded and does not stop the others, but any other failure
 * stops the whole step.
 */
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.Common.DTOs;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import;

public class ImportRequirementProcessor : ImportObjectProcessorBase<ImportRequirementProcessor>, IProjectMigrationProcessor<ImportRequirementProcessor>
{
	public ImportRequirementProcessor(IProjectImportUtilities<ImportRequirementProcessor> importUtilities) : base(importUtilities)
	{

	}

	/// <summary>
	/// Name used in this processor's log messages.
	/// </summary>
	protected override string _migrationStepName => "ImportRequirementProcessor";

	public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
	{
		_logger.LogInformation("{MigrationStepName} started.", _migrationStepName);

		// The job status is set before any file is read, so the job shows InProgress even if
		// listing the files then fails.
		await _projectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
		{
			Id = migrationJob.Id,
			Status = MigrationJobStatus.InProgress
		});

		try
		{
			var requirementJsonFiles = await GetAllObjectsAsync(migrationJob, "objects/requirements");
			// A null or empty listing is not an error: the step logs it and finishes normally.
			if (requirementJsonFiles?.Any() == true)
			{
				await ImportRequirementsAsync(migrationJob, requirementJsonFiles, migrationTaskContext);
			}
			else
			{
				_logger.LogInformation("No requirement json files were found. Migration Job: {MigrationJob}", migrationJob.ToString());
			}
		}
		catch (Exception ex)
		{
			_logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}", _migrationStepName, ex.GetDetails());
			// Rethrown after logging, so the "finished" message below is written only when the
			// step succeeds.
			throw;
		}

		_logger.LogInformation("{MigrationStepName} finished.", _migrationStepName);
	}

	private async Task ImportRequirementsAsync(ProjectMigrationJobDto migrationJob, IEnumerable<ProjectMigrationAttachmentDto> requirementJsonFiles, ProjectMigrationBackgroundTaskContext context)
	{
		// Files run one after another; a rethrow from any file leaves every later file
		// unprocessed.
		foreach (var attachment in requirementJsonFiles)
		{
			try
			{
				// When the base check returns false, the file is skipped and no step log is opened
				// for it.
				var shouldExecuteStep = await ShouldExecuteStepAsync(migrationJob, MigrationEntityType.Requirement, attachment.Folder, attachment.FileName);
				if(shouldExecuteStep)
				{
					// The step log is opened before the file is parsed, so a parse failure still
					// has a step log for the catch below to mark as Failed.
					await CreateMigrationStepLogAsync(migrationJob, MigrationEntityType.Requirement, attachment.Folder, attachment.FileName);
					var requirements = await GetObjectsAsync<RequirementsDto>(attachment, context);
					await ImportRequirementsInternalAsync(migrationJob, requirements);
					// The count is every requirement in the file, including skipped and failed
					// ones. For example, a file with 10 requirements, 2 of which fail to create,
					// still reports 10 with status Succeeded.
					await UpdateMigrationStepLogAsync(MigrationStatus.Succeeded, requirements?.Requirements == null ? 0 : requirements.Requirements.Count());
					_logger.LogInformation("Updated Migration Step log requirements for file '{FileName}', size: {FileSize} bytes. Status: {Status}.", attachment.FileName, attachment.FileSize, MigrationStatus.Succeeded);
				}
				else
				{
					_logger.LogInformation("Skipped processing requirements from file '{FileName}', folder: {Folder}, size: {FileSize} bytes.", attachment.FileName, attachment.Folder, attachment.FileSize);
				}
			}
			catch (Exception ex)
			{
				_logger.LogError("Error in processing requirements json file: {FileName}, Error: {ExceptionDetails}.", attachment.FileName, ex.GetDetails());
				await UpdateMigrationStepLogAsync(MigrationStatus.Failed, 0);
				throw;
			}
		}
	}
	
	private async Task ImportRequirementsInternalAsync(ProjectMigrationJobDto migrationJob, RequirementsDto requirements)
	{
		// One DI scope, and one requirement service from it, is shared by all requirements of a
		// single file and disposed when the file is done.
		using var scope = _serviceScopeFactory.CreateScope();
		var requirementService = scope.ServiceProvider.GetRequiredService<IRequirementService>();
		// A null DTO or null list yields no iterations instead of throwing.
		foreach (var requirement in requirements?.Requirements ?? Enumerable.Empty<RequirementDto>())
		{
			var shouldCreate = await ShouldCreateEntityAsync(migrationJob, MigrationEntityType.Requirement, requirement.Id, requirement.Name);
			if (shouldCreate)
			{
				await ValidateAndCreateRequirementAsync(migrationJob, requirement, requirementService);
			}
			else
			{
				_logger.LogInformation("Requirement was skipped: {Requirement}", requirement.ToString());
			}
		}
	}

	private async Task ValidateAndCreateRequirementAsync(ProjectMigrationJobDto migrationJob, RequirementDto requirement, IRequirementService requirementService)
	{
		// The JSON text is captured before creation, so the log holds the input even when creation
		// throws.
		var requirementJson = requirement.ToString();
		var oldObjectIdentifier = requirement.Id;
		var status = MigrationStatus.Pending;
		var newObjectIdentifier = Guid.Empty;
		var details = string.Empty;
		try
		{
			newObjectIdentifier = await CreateRequirementAsync(migrationJob, requirement, requirementService);
			status = MigrationStatus.Succeeded;
		}
		catch (Exception ex)
		{
			status = MigrationStatus.Failed;
			details = ex.GetDetails(5000);
			_logger.LogError("Error in importing requirement: {RequirementJson}. {ExceptionDetails}", requirementJson, details);
		}
		finally
		{
			var createObjectMigrationLog = new CreateObjectMigrationLog
			{
				EntityType = MigrationEntityType.Requirement,
				NewObjectIdentifier = status == MigrationStatus.Succeeded ? newObjectIdentifier.ToString() : string.Empty,
				OldObjectIdentifier = oldObjectIdentifier,
				ProjectId = migrationJob.ProjectId,
				ProjectMigrationJobId = migrationJob.Id,
				Status = status,
				ObjectJson = requirementJson,
				Details = details,
				EntityName = requirement.Name
			};
			// This runs in finally, so an object log is written for success and failure alike. An
			// exception thrown here does escape to the per-file catch.
			await CreateObjectMigrationLogAsync(createObjectMigrationLog);
			_logger.LogInformation("Requirement was {Status}: NewObjectIdentifier: {NewObjectIdentifier}, RequirementJson: {RequirementJson}.", status.ToString(), newObjectIdentifier, requirementJson);
		}
	}
	
	private async Task<Guid> CreateRequirementAsync(ProjectMigrationJobDto migrationJob, RequirementDto requirement, IRequirementService requirementService)
	{
		// Mapping, project assignment and correlation id are all inside the lambda, so each
		// invocation builds a fresh command with its own CorrelationId.
		return await Retry.IfThrowsAsync(async () =>
		{
			var createrequirementCommand = _mapper.Map<TestManagement.Abstractions.Commands.CreateRequirement>(requirement);
			// The mapped command's ProjectId is replaced with the target project from the job.
			createrequirementCommand.ProjectId = migrationJob.ProjectId;
			createrequirementCommand.CorrelationId = Guid.NewGuid();
			var requirementCreated = await requirementService.CreateAsync(createrequirementCommand);

			//save old and new requirement identifiers in cache to use in ImportRequirementTestCaseAssignmentProcessor
			SetNewObjectIdInCache(migrationJob, requirement.Id, requirementCreated.Id);

			return requirementCreated.Id;
		}, _logger);
	}
}
