/*
 * Recreates links between requirements and test cases in the target project, working from the
 * package's "objects/requirementtestcaseassignments" files. Process and
 * ImportRequirementTestCaseAssignmentsAsync follow the same job-status, per-file step log and
 * rethrow pattern as the requirement importer. For each assignment, the old requirement and test
 * ids are translated to their new ids using the Requirement and Test entries recorded by earlier
 * import steps. A link is created only when both new ids are found. Otherwise the assignment is
 * logged as Failed with a message naming the side that is missing. An object migration log is
 * written for each assignment that is attempted.
 */
using System.IO.Compression;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Extensions;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import;

public class ImportRequirementTestCaseAssignmentProcessor : ImportObjectProcessorBase<ImportRequirementTestCaseAssignmentProcessor>, IProjectMigrationProcessor<ImportRequirementTestCaseAssignmentProcessor>
{
	public ImportRequirementTestCaseAssignmentProcessor(IProjectImportUtilities<ImportRequirementTestCaseAssignmentProcessor> importUtilities) : base(importUtilities)
	{
	}

	/// <summary>
	/// Name used in this processor's log messages.
	/// </summary>
	protected override string _migrationStepName => "ImportRequirementTestCaseAssignmentProcessor";

	public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
	{
		_logger.LogInformation("{MigrationStepName} started.", _migrationStepName);

		await _projectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
		{
			Id = migrationJob.Id,
			Status = MigrationJobStatus.InProgress
		});

		try
		{
			// A null or empty listing only logs a message and returns normally.
			var requirementTestCaseJsonFiles = await GetAllObjectsAsync(migrationJob, "objects/requirementtestcaseassignments");
			if (requirementTestCaseJsonFiles?.Any() == true)
			{
				await ImportRequirementTestCaseAssignmentsAsync(migrationJob, requirementTestCaseJsonFiles, migrationTaskContext);
			}
			else
			{
				_logger.LogInformation("No RequirementTestCaseAssignment json files were found. Migration Job: {MigrationJob}", migrationJob.ToString());
			}
		}
		catch (Exception ex)
		{
			_logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}", _migrationStepName, ex.GetDetails());
			// Rethrown after logging, so the "finished" message is written only on success.
			throw;
		}

		_logger.LogInformation("{MigrationStepName} finished.", _migrationStepName);
	}

	private async Task ImportRequirementTestCaseAssignmentsAsync(ProjectMigrationJobDto migrationJob, IEnumerable<ProjectMigrationAttachmentDto> requirementTestCaseJsonFiles, ProjectMigrationBackgroundTaskContext context)
	{
		foreach (var attachment in requirementTestCaseJsonFiles)
		{
			try
			{
				var shouldExecuteStep = await ShouldExecuteStepAsync(migrationJob, MigrationEntityType.RequirementTestCaseAssignment, attachment.Folder, attachment.FileName);
				if(shouldExecuteStep)
				{
					// The step log is opened before parsing, so the catch below can mark it Failed
					// even if reading the file throws.
					await CreateMigrationStepLogAsync(migrationJob, MigrationEntityType.RequirementTestCaseAssignment, attachment.Folder, attachment.FileName);
					var requirementTestCaseAssignments = await GetObjectsAsync<RequirementTestCaseAssignmentsDto>(attachment, context);
					await ImportRequirementTestCaseAssignmentsInternalAsync(migrationJob, requirementTestCaseAssignments);
					// The count covers all assignments in the file, whichever of them were
					// skipped, failed or created.
					await UpdateMigrationStepLogAsync(MigrationStatus.Succeeded, requirementTestCaseAssignments?.RequirementTestCaseAssignments == null ? 0 : requirementTestCaseAssignments.RequirementTestCaseAssignments.Count());
					_logger.LogInformation("Updated Migration Step log RequirementTestCaseAssignments for file '{FileName}', size: {FileSize} bytes. Status: {Status}.", attachment.FileName, attachment.FileSize, MigrationStatus.Succeeded);
				}
				else
				{
					_logger.LogInformation("Skipped processing RequirementTestCaseAssignments from file '{FileName}', folder: {Folder}, size: {FileSize} bytes.", attachment.FileName, attachment.Folder, attachment.FileSize);
				}
			}
			catch (Exception ex)
			{
				_logger.LogError("Error in processing RequirementTestCaseAssignments json file: {FileName}, Error: {ExceptionDetails}.", attachment.FileName, ex.GetDetails());
				await UpdateMigrationStepLogAsync(MigrationStatus.Failed, 0);
				// Rethrowing aborts all remaining files of this step.
				throw;
			}
		}
	}

	private async Task ImportRequirementTestCaseAssignmentsInternalAsync(ProjectMigrationJobDto migrationJob, RequirementTestCaseAssignmentsDto requirementTestCaseAssignments)
	{
		// A single scope and requirement service serve every assignment in one file.
		using var scope = _serviceScopeFactory.CreateScope();
		var requirementService = scope.ServiceProvider.GetRequiredService<IRequirementService>();
		foreach (var requirementTestCaseAssignment in requirementTestCaseAssignments?.RequirementTestCaseAssignments ?? Enumerable.Empty<RequirementTestCaseAssignmentDto>())
		{
			// Assignments have no id of their own, so a key built from the assignment serves both
			// the duplicate check and the log's OldObjectIdentifier.
			var oldObjectIdentifier = GetObjectIdString(requirementTestCaseAssignment);

			// An empty name is passed because assignments carry no name.
			var shouldCreate = await ShouldCreateEntityAsync(migrationJob, MigrationEntityType.RequirementTestCaseAssignment, oldObjectIdentifier, "");
			if (shouldCreate)
			{
				await ValidateAndCreateRequirementTestCaseAssignmentAsync(migrationJob, requirementTestCaseAssignment, requirementService, oldObjectIdentifier);
			}
			else
			{
				_logger.LogInformation("RequirementTestCaseAssignment was skipped: {RequirementTestCaseAssignmentJson}", requirementTestCaseAssignment.ToString());
			}
		}
	}

	private async Task ValidateAndCreateRequirementTestCaseAssignmentAsync(ProjectMigrationJobDto migrationJob, RequirementTestCaseAssignmentDto requirementTestCaseAssignment, IRequirementService requirementService, string oldObjectIdentifier)
	{
		var requirementTestCaseAssignmentJson = requirementTestCaseAssignment.ToString();
		var newObjectIdentifier = string.Empty;
		var oldTestCaseId = requirementTestCaseAssignment.TestCaseId;
		var oldRequirementId = requirementTestCaseAssignment.RequirementId;

		// These lookups sit outside the try, so if one throws, the error reaches the per-file
		// catch and fails the whole file instead of only this assignment.
		var newRequirementId = await GetNewObjectIdAsync(migrationJob, oldRequirementId, MigrationEntityType.Requirement);
		var newTestCaseId = await GetNewObjectIdAsync(migrationJob, oldTestCaseId, MigrationEntityType.Test);
		
		var status = MigrationStatus.Pending;
		var details = string.Empty;
		try
		{
			// Both sides must resolve to non-blank ids. For example, a requirement imported
			// earlier whose test case was not imported gets Failed with only the test case
			// message.
			if (!newRequirementId.IsNullOrWhiteSpace() && !newTestCaseId.IsNullOrWhiteSpace())
			{
				newObjectIdentifier = GetObjectIdString(newRequirementId, newTestCaseId);
				var request = new AssignTestCasesToRequirementDto
				{
					RequirementId = Guid.Parse(newRequirementId),
					TestCaseIds = new[] { Guid.Parse(newTestCaseId) }
				};

				await CreateRequirementTestCaseAssignmentsAsync(request, requirementService);
				status = MigrationStatus.Succeeded;
			}
			else
			{
				status = MigrationStatus.Failed;
				details = GetErrorMessage(newRequirementId, newTestCaseId);
			}
		}
		catch (Exception ex)
		{
			status = MigrationStatus.Failed;
			details = ex.GetDetails(5000);
			// Errors are caught and recorded here, not rethrown, so the next assignment still
			// runs.
			_logger.LogError("Error in importing RequirementTestCaseAssignment: {RequirementTestCaseAssignmentJson}. {ExceptionDetails}", requirementTestCaseAssignmentJson, details);
		}
		finally
		{
			var createObjectMigrationLog = new CreateObjectMigrationLog
			{
				EntityType = MigrationEntityType.RequirementTestCaseAssignment,
				NewObjectIdentifier = newObjectIdentifier,
				OldObjectIdentifier = oldObjectIdentifier,
				ProjectId = migrationJob.ProjectId,
				ProjectMigrationJobId = migrationJob.Id,
				Status = status,
				ObjectJson = requirementTestCaseAssignmentJson,
				Details = details,
				EntityName = string.Empty,
			};
			// Written in finally, so succeeded and failed assignments both get an object log
			// entry.
			await CreateObjectMigrationLogAsync(createObjectMigrationLog);
			// The message says "imported" whatever the status; the status itself is stored in the
			// object log above.
			_logger.LogInformation("RequirementTestCaseAssignment was imported: NewObjectIdentifier: {NewObjectIdentifier}, RequirementTestCaseAssignmentJson: {RequirementTestCaseAssignmentJson}", newObjectIdentifier, requirementTestCaseAssignmentJson);
		}
	}
	
	private async Task CreateRequirementTestCaseAssignmentsAsync(AssignTestCasesToRequirementDto requirementTestCaseAssignments, IRequirementService requirementService)
	{
		// The command and its new CorrelationId are built inside the lambda, so every invocation
		// sends a freshly mapped command.
		await Retry.IfThrowsAsync(async () =>
		{
			var command = _mapper.Map<AssignTestCasesToRequirement>(requirementTestCaseAssignments);
			command.CorrelationId = Guid.NewGuid();
			await requirementService.AssignTestCaseAsync(command);
		}, _logger);
	}
	
	/// <summary>
	/// Called only when at least one id is blank, so at least one message is always added. When
	/// both ids are blank, the two messages are joined with ", ".
	/// </summary>
	private string GetErrorMessage(string? newRequirementId, string? newTestCaseId)
	{
		var messages = new List<string>();
		if (newRequirementId.IsNullOrWhiteSpace())
		{
			messages.Add("Requirement in this assignment was not imported.");
		}
		if (newTestCaseId.IsNullOrWhiteSpace())
		{
			messages.Add("Test case in this assignment was not imported.");
		}
		return messages.JoinWithSingleQuotes(", ");
	}
}
