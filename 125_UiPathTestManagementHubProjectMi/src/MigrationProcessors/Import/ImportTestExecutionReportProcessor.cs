/*
 * Builds execution result reports for test executions that an earlier import step already created
 * in this migration job. Process marks the job Running and checks that the export has files under
 * "objects/testexecutions". Only then does it page through the successful TestExecution object
 * migration logs, 1000 at a time in creation order. For each logged execution that has both a
 * start and a finish time, it loads the test case logs of the newly created execution and tallies
 * them into passed, failed, no-result and not-executed counts. It then writes one execution result
 * through a scoped IResultWriter inside Retry.IfThrowsAsync. A failure for one execution is logged
 * and the loop goes on, while paging failures are logged and rethrown.
 */
using TestCaseLogDto = UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.TestCaseLogDto;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Commands;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.Enums;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.MigrationProcessorInterfaces;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.RequestModels;
using UiPath.TestManagementHub.ProjectMigration.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.Reporting.Abstractions.Commands;
using UiPath.TestManagementHub.Reporting.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.ProjectMigration.MigrationProcessors.Import
{
    /// <summary>
    /// Migration Processor responsible for creation of TestExecution reports
    /// </summary>
    public class ImportTestExecutionReportProcessor : ImportObjectProcessorBase<ImportTestExecutionReportProcessor>, IProjectMigrationProcessor<ImportTestExecutionReportProcessor>
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ImportTestExecutionReportProcessor(IProjectImportUtilities<ImportTestExecutionReportProcessor> importUtilities) : base(importUtilities) { }

        /// <summary>
        /// Used as the step name in every log message of this class.
        /// </summary>
        protected override string _migrationStepName => nameof(ImportTestExecutionReportProcessor);

        /// <summary>
        /// This is called by the migration job to do its actual work
        /// </summary>
        public async Task Process(ProjectMigrationJobDto migrationJob, ProjectMigrationBackgroundTaskContext migrationTaskContext)
        {
            _logger.LogInformation("{MigrationStepName} started.", _migrationStepName);
            // The job is set to Running before the file check, so it is updated even when no test
            // execution files exist.
            await _projectMigrationJobService.UpdateJobAsync(new UpdateProjectMigrationJob
            {
                Id = migrationJob.Id,
                Status = MigrationJobStatus.Running
            });

            try
            {
                // The files serve only as a presence check; the report data itself comes from the
                // object migration logs read in GenerateTestExecutionReportAsync.
                var testExecutionJsonFiles = await GetAllObjectsAsync(migrationJob, "objects/testexecutions");
                if (testExecutionJsonFiles?.Any() == true)
                {
                    await GenerateTestExecutionReportAsync(migrationJob);
                }
                else
                {
                    _logger.LogInformation("No TestExecution files were found. Skipping {MigrationStepName}.", _migrationStepName);
                }
            }
            catch (Exception e)
            {
                _logger.LogError("Error in {MigrationStepName}: {ExceptionDetails}", _migrationStepName, e.GetDetails());
                // Rethrowing with a bare throw keeps the original stack trace, and the "finished"
                // message is not logged.
                throw;
            }

            _logger.LogInformation("{MigrationStepName} finished.", _migrationStepName);
        }

        private async Task GenerateTestExecutionReportAsync(ProjectMigrationJobDto migrationJob)
        {
            const int _top = 1000;
            int skip = 0;

            try 
            {
                PagingModelDto<ObjectMigrationLogDto> importedTestExecutions;
                do
                {
                    // Only Success logs of this job and project with a non-empty new identifier
                    // are read, ordered by Created ascending so that each Skip offset walks
                    // through the same ordering.
                    var objectMigrationLogsRequestModel = new ObjectMigrationLogRequestModel
                    {
                        EntityType = MigrationEntityType.TestExecution,
                        Status = MigrationStatus.Success,
                        ProjectMigrationJobId = migrationJob.Id,
                        OrderBy = "Created ASC",
                        ProjectId = migrationJob.ProjectId,
                        Top = _top,
                        Skip = skip,
                        AddNewObjectIdentifierNotEmptyFilter = true
                    };

                    importedTestExecutions = await _objectMigrationLogService.GetAsync(objectMigrationLogsRequestModel);
                    // A null response or an empty page ends the loop at once, so the loop stops
                    // even if Paging.Total claims more rows, and Paging is never read on a null
                    // result.
                    if (importedTestExecutions?.Data?.Any() != true)
                    {
                        break;
                    }

                    // Skip grows by the rows actually returned. With Total 2500, the pages hold
                    // 1000, 1000 and 500 rows, skip becomes 1000, 2000 and then 2500, and the
                    // while test 2500 > 2500 ends the loop.
                    skip += importedTestExecutions.Data.Count;

                    foreach (var importedTestExecution in importedTestExecutions.Data)
                    {
                        try
                        {
                            await GenerateTestExecutionReportInternalAsync(migrationJob, importedTestExecution);
                        }
                        catch (Exception)
                        {
                            // The exception is swallowed here, so one bad execution does not stop
                            // the rest of the page or later pages.
                            _logger.LogError("Error in generating TestExecution report for Test Execution with new Id: {testExecutionId}. {ObjectMigrationLog}.", importedTestExecution.NewObjectIdentifier, importedTestExecution.ToString());
                        }
                    }
                } 
                while (importedTestExecutions.Paging.Total > skip);

            }
            catch(Exception ex) 
            {
                // Only paging or query failures reach this point, and Process logs them again
                // before rethrowing.
                _logger.LogError("Error in {MethodName}. {ErrorDetails}.", nameof(GenerateTestExecutionReportAsync), ex.GetDetails());
                throw;
            }
        }

        private async Task GenerateTestExecutionReportInternalAsync(ProjectMigrationJobDto migrationJob, ObjectMigrationLogDto importedTestExecution)
        {
            // The type is fully qualified because both the ProjectMigration and the TestManagement
            // DTO namespaces are imported. ObjectJson is the exported execution stored in the
            // migration log.
            var testExecutionDto = JsonConvert.DeserializeObject<UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs.TestExecutionDto>(importedTestExecution.ObjectJson);
            // For nullable dates, default is null, so this skips executions that lack either time.
            // That guarantees the .Value reads below: for example, a start with no finish is
            // skipped.
            if(testExecutionDto.ExecutionFinished == default || testExecutionDto.ExecutionStart == default)
            {
                _logger.LogInformation("Skipped GenerateTestExecutionReport for TestExecution: {TestExecutionJson}.", importedTestExecution.ObjectJson);
                return; // Dont generate test execution result for executions which are not finished.
            }

            // Each service is taken from a new scope created per execution; the scopes are
            // disposed when this method completes.
            using var testCaseLogScope = _serviceScopeFactory.CreateScope();
            using var resultWriterScope = _serviceScopeFactory.CreateScope();
            var testCaseLogService = testCaseLogScope.ServiceProvider.GetRequiredService<ITestCaseLogQueryService>();
            var resultWriter = resultWriterScope.ServiceProvider.GetRequiredService<IResultWriter>();
            // The whole block is retried, so each attempt parses the id again, reloads the test
            // case logs and uses a fresh CorrelationId.
            await UiPath.TestManagementHub.Common.Helper.Retry.IfThrowsAsync(async () =>
            {
                // NewObjectIdentifier holds the Guid of the execution created during import; the
                // paging filter has already excluded empty values.
                var newTestExecutionIdGuid = Guid.Parse(importedTestExecution.NewObjectIdentifier);
                var testCaseLogs = await testCaseLogService.GetAllByExecutionIdAsync(newTestExecutionIdGuid);
                var accumulated = GetAccumulatedTestCaseResults(testCaseLogs);

                // ReportingDate falls back to ExecutionStart when the export carries none.
                var createExecutionResultCommand = new CreateExecutionResult
                {
                    ExecutionFinished = testExecutionDto.ExecutionFinished.Value,
                    ExecutionStart = testExecutionDto.ExecutionStart.Value,
                    Failed = accumulated.Failed,
                    NoResult = accumulated.NoResult,
                    NotExecuted = accumulated.NotExecuted,
                    Passed = accumulated.Passed,
                    ProjectId = migrationJob.ProjectId,
                    ReportingDate = testExecutionDto.ReportingDate ?? testExecutionDto.ExecutionStart.Value,
                    TestExecutionId = newTestExecutionIdGuid,
                    CorrelationId = Guid.NewGuid(),
                };
                await resultWriter.CreateExecutionResultAsync(createExecutionResultCommand);
            });
        }

        /// <summary>
        /// Counts the logs into four buckets. A log with no ExecutionEnd counts as NotExecuted
        /// whatever its Result; otherwise Passed, Failed or None picks the bucket. For example,
        /// ended Passed, ended Failed, unended Passed and ended None give 1, 1, 1 and 1.
        /// </summary>
        private AccumulatedTestCaseResultsDto GetAccumulatedTestCaseResults(IEnumerable<TestCaseLogDto> testCaseResults)
        {
            var accumulated = new AccumulatedTestCaseResultsDto();
            foreach (var testCaseResult in testCaseResults)
            {
                if (testCaseResult.ExecutionEnd == null)
                {
                    accumulated.NotExecuted++;
                    continue;
                }

                // A Result outside these three cases is counted nowhere, so the four totals can
                // add up to less than the number of logs.
                switch (testCaseResult.Result)
                {
                    case UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.Result.Passed:
                        accumulated.Passed++;
                        break;

                    case UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.Result.Failed:
                        accumulated.Failed++;
                        break;

                    case UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.Result.None:
                        accumulated.NoResult++;
                        break;
                }
            }
            return accumulated;
        }
    }
}
