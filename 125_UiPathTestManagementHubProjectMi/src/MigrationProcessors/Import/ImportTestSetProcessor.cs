/*
 * Imports test sets from the exported JSON files under "objects/testsets" into the target project.
 * Process marks the job Running and hands the files to a per-file loop. Each file is gated by
 * ShouldExecuteStepAsync and enclosed by a migration step log, created before the work and updated
 * with Success and the file's test set count, or with Failed and zero. Each test set is gated by
 * ShouldCreateEntityAsync, mapped to a CreateTestSet command and created through a scoped
 * ITestSetService inside Retry.IfThrowsAsync, and the old and new ids go into the cache. Every
 * attempted test set gets an object migration log, and a failed file stops the step.
 */
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import
{
    /// <summary>
    /// Migration Processor responsible for import of TestSet Folder
    /// </summary>
    public class ImportTestSetProcessor : ImportObjectProcessorBase<ImportTestSetProcessor>, IProjectMigrationProcessor<ImportTestSetProcessor>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ImportTestSetProcessor(IProjectImportUtilities<ImportTestSetProcessor> importUtilities) : base(importUtilities) { }
        /// <summary>
        /// Used as the step name in this class's log messages.
        /// </summary>
        protected override string _migrationStepName => nameof(ImportTestSetProcessor);

        /// <summary>
        /// Processor method to import TestSet
        /// </summary>
        /// <param name="migrationJob">Project migration job</param>
        /// <param name="migrationTaskContext">Project migration context</param>
        public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
        {
            _logger.LogInformation("{MigrationStepName} started.", _migrationStepName);
            // The status changes to Running before the file lookup, so it changes even when the
            // export holds no test sets.
            await _projectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
            {
                Id = migrationJob.Id,
                Status = MigrationJobStatus.Running
            });

            try
            {
                var testSetJsonFiles = await GetAllObjectsAsync(migrationJob, "objects/testsets");
                // A null or empty attachment list only produces a log line; no step log or object
                // log is written.
                if (testSetJsonFiles?.Any() == true)
                {
                    await ImportTestSetsAsync(migrationJob, testSetJsonFiles, migrationTaskContext);
                }
                else
                {
                    _logger.LogInformation("No test set json files were found. Migration Job: {MigrationJob}", migrationJob.ToString());
                }
            }
            catch (Exception e)
            {
                _logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}", _migrationStepName, e.GetDetails());
                throw;
            }

            _logger.LogInformation("{MigrationStepName} finished.", _migrationStepName);
        }

        private async Task ImportTestSetsAsync(ProjectMigrationJobDto migrationJob, System.Collections.Generic.IEnumerable<ProjectMigrationAttachmentDto> testSetJsonFiles, ProjectMigrationBackgroundTaskContext context)
        {
            foreach (var attachment in testSetJsonFiles)
            {
                try
                {
                    // The check is keyed on entity type, folder and file name; a false result
                    // skips the whole file with only a log line.
                    var shouldExecuteStep = await ShouldExecuteStepAsync(migrationJob, MigrationEntityType.TestSet, attachment.Folder, attachment.FileName);
                    if (shouldExecuteStep)
                    {
                        // UpdateMigrationStepLogAsync later takes no file or job arguments, so the
                        // step log must be created first for the current file.
                        await CreateMigrationStepLogAsync(migrationJob, MigrationEntityType.TestSet, attachment.Folder, attachment.FileName);
                        // The context is needed to read the attachment's content; the result may
                        // be null or have null TestSets, and both cases are handled below.
                        var testSets = await GetObjectsAsync<TestSetsDto>(attachment, context);

                        await ImportTestSetsInternalAsync(migrationJob, testSets);

                        // The count is every test set in the file, including ones skipped or
                        // failed inside ImportTestSetsInternalAsync. For example, a file with
                        // three sets, one of them skipped, still reports 3.
                        await UpdateMigrationStepLogAsync(MigrationStatus.Success, testSets?.TestSets == null ? 0 : testSets.TestSets.Count());
                        _logger.LogInformation("Updated Migration Step log testSets for file '{FileName}', size: {FileSize} bytes. Status: {Status}.", attachment.FileName, attachment.FileSize, MigrationStatus.Success);
                    }
                    else
                    {
                        _logger.LogInformation("Skipped processing testSets from file '{FileName}', folder: {Folder}, size: {FileSize} bytes.", attachment.FileName, attachment.Folder, attachment.FileSize);
                    }
                }
                catch (Exception e)
                {
                    _logger.LogError("Error in processing test set json file: {FileName}, Error: {ExceptionDetails}.", attachment.FileName, e.GetDetails());
                    // The file's step log is marked Failed with a count of zero, and the rethrow
                    // leaves any remaining files unprocessed.
                    await UpdateMigrationStepLogAsync(MigrationStatus.Failed, 0);

                    throw;
                }
            }
        }

        private async Task ImportTestSetsInternalAsync(ProjectMigrationJobDto migrationJob, TestSetsDto testSets)
        {
            // One scope per file, and all test sets in that file share its ITestSetService.
            using var scope = _serviceScopeFactory.CreateScope();
            var testSetService = scope.ServiceProvider.GetRequiredService<ITestSetService>();

            foreach (var testSet in testSets?.TestSets ?? Enumerable.Empty<TestSetDto>())
            {
                // The decision uses the exported Id and Name; a false result only logs the skipped
                // set.
                var shouldCreate = await ShouldCreateEntityAsync(migrationJob, MigrationEntityType.TestSet, testSet.Id, testSet.Name);
                if (shouldCreate)
                {
                    await ValidateAndCreateTestSetAsync(migrationJob, testSet, testSetService);
                }
                else
                {
                    _logger.LogInformation("TestSet was skipped: {TestSetJson}", testSet.ToString());
                }
            }
        }

        private async Task ValidateAndCreateTestSetAsync(ProjectMigrationJobDto migrationJob, TestSetDto testSet, ITestSetService testSetService)
        {
            // The JSON is captured before creation, so the object log stores the exported form of
            // the test set.
            string testSetJson = testSet.ToString();
            var oldObjectIdentifier = testSet.Id;
            var status = default(MigrationStatus);
            var newObjectIdentifier = Guid.Empty;
            var details = string.Empty;
            try
            {
                newObjectIdentifier = await CreateTestSetAsync(migrationJob, testSet, testSetService);
                status = MigrationStatus.Success;
            }
            catch (Exception e)
            {
                status = MigrationStatus.Error;
                // The same details text is written to the logger and stored in the object
                // migration log.
                details = e.GetDetails(5000);
                _logger.LogError("Error in importing testSet: {TestSetJson}. {ExceptionDetails}", testSet.ToString(), details);
            }
            finally
            {
                // This runs in finally, so each attempted test set gets a log. NewObjectIdentifier
                // is empty on Error, so filters that require a non-empty new id leave failed sets
                // out.
                var createObjectMigrationLog = new CreateObjectMigrationLog
                {
                    EntityType = MigrationEntityType.TestSet,
                    NewObjectIdentifier = status == MigrationStatus.Success ? newObjectIdentifier.ToString() : string.Empty,
                    OldObjectIdentifier = oldObjectIdentifier,
                    ProjectId = migrationJob.ProjectId,
                    ProjectMigrationJobId = migrationJob.Id,
                    Status = status,
                    ObjectJson = testSetJson,
                    Details = details,
                    EntityName = testSet.Name
                };

                // If writing this log throws, the exception reaches ImportTestSetsAsync, which
                // marks the file Failed and rethrows.
                await CreateObjectMigrationLogAsync(createObjectMigrationLog);
                _logger.LogInformation("TestSet was {Status}: NewObjectIdentifier: {NewObjectIdentifier}, TestSetJson: {TestSetJson}", status, newObjectIdentifier, testSetJson);
            }
        }

        private async Task<Guid> CreateTestSetAsync(ProjectMigrationJobDto migrationJob, TestSetDto testSet, ITestSetService testSetService)
        {
            // Mapping and creation are retried together, so each attempt builds a new command with
            // a new CorrelationId, and _logger is handed to the retry helper.
            return await UiPath.TestManagementHub.Common.Helper.Retry.IfThrowsAsync(async () =>
            {
                var createTestSetCommand = _mapper.Map<UiPath.TestManagementHub.TestManagement.Abstractions.Commands.CreateTestSet>(testSet);
                // ProjectId is set after mapping, so the target project replaces whatever the map
                // produced.
                createTestSetCommand.ProjectId = migrationJob.ProjectId;
                createTestSetCommand.CorrelationId = Guid.NewGuid();
                var testSetCreated = await testSetService.CreateAsync(createTestSetCommand);

                // The cache entry is written only after CreateAsync succeeds, pairing the exported
                // Id with the created Id for this job.
                SetNewObjectIdInCache(migrationJob, testSet.Id, testSetCreated.Id);

                return testSetCreated.Id;
            }, _logger);
        }
    }
}
