/*
 * Holds the core test case operations. Bulk deletion deletes each id through DeleteAsync and
 * counts successes and failures. Cloning maps the command into background task arguments and
 * enqueues them, so the copy happens later in a handler. Both creation paths share
 * CreateEntityAsync and map the entity to a TestCaseDto. Custom field values for many test cases
 * are loaded in one query and grouped into a caller-owned map. Dynamic test cases come from
 * narrowing the full test case query with a test set's label filter.
 */
using System.Globalization;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.TestManagementHub.Common.BackgroundTasks;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;
using CommonErrorCodes = UiPath.TestManagementHub.Common.Exceptions.ApplicationErrorCode;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    public partial class TestCaseService :
        BaseEntityWithIdService<TestManagementDbContext, TestCaseEntity, TestCaseDto>,
        ITestCaseService,
        ICloneService<CloneTestCase>,
        ITestCaseQueryService
    {
        public async Task<BulkDeleteResponseDto> BulkDeleteImplementation(BulkDeleteRequestDto bulkReqPayload)
        {
            // The size limit is checked before the loop, so an oversized request deletes nothing
            // and throws instead of returning counts.
            if (bulkReqPayload.Ids.Length > _applicationConfiguration.MaxObjectCountPerRequest)
            {
                throw new CustomInvalidOperationException(CommonErrorCodes.InvalidOperation, string.Format(CultureInfo.InvariantCulture, ErrorCodes.Validation_BulkOperation_Max_TestCase_Count, _applicationConfiguration.MaxObjectCountPerRequest));
            }
            var exceptions = new List<Exception>();
            // Each id is deleted on its own and any exception is collected, so one failure does
            // not stop the rest. Deletions that already succeeded stay in place.
            foreach (Guid Id in bulkReqPayload.Ids)
            {
                try
                {
                    var deleteTestCase = new DeleteTestCase { Id = Id };
                    // Every delete command carries the correlation id of the current operation, so
                    // all deletes in a batch share it.
                    deleteTestCase.CorrelationId = _operationContextAccessor.OperationContext.CorrelationId;
                    await DeleteAsync(deleteTestCase);
                }
                catch (Exception ex)
                {
                    exceptions.Add(ex);
                }
            }
            if (exceptions.Count > 0)
            {
                // Failures are logged once after the loop instead of being rethrown. The caller
                // only sees the counts.
                _logger.LogError("{Command}, Number of exceptions = {ErrorCount}, exceptions: {Errors}", nameof(DeleteTestCase), exceptions.Count, exceptions);
            }
            // For example, 5 ids with 2 throwing gives Failed 2 and Passed 3.
            return new BulkDeleteResponseDto { Failed = exceptions.Count, Passed = bulkReqPayload.Ids.Length - exceptions.Count };
        }

        public async Task CloneBackgroundTaskImplementation(CloneCommand<CloneTestCase> command)
        {
            // The requested includes are mapped into the background task's own TestCase type
            // before they are packed into the arguments.
            var includes = _mapper.Map<Abstractions.BackgroundTasks.TestCase>(command.Includes);

            var args = new CloneBackgroundTaskArgs<Abstractions.BackgroundTasks.TestCase>()
            {
                Name = command.Name,
                SourceId = command.SourceId,
                CorrelationId = command.CorrelationId,
                Includes = includes,
                ProjectId = command.ProjectId,
                TenantId = command.TenantId,
            };

            // The task is scheduled for now, with at most 3 retries and the shared clone timeout.
            // This method returns once the task is queued, not when the clone finishes.
            await _backgroudTaskService.EnqueueAsync<CloneTestCaseBackgroundTaskHandler>(args, new BackgroundTaskOptions
            {
                ScheduledTime = DateTime.UtcNow,
                CorrelationId = command.CorrelationId,
                TenantId = command.TenantId,
                MaxRetries = 3,
                Timeout = UiPath.TestManagementHub.Common.TmhConstants.CloneBackgroundTaskTimeout
            });
        }

        public async Task<TestCaseDto> CreateTestCaseCoreAsync(CreateTestCase createTestCase)
        {
            // The import command goes through the same CreateEntityAsync as the import path below.
            // The two methods differ only in the command type they accept.
            var testCase = await CreateEntityAsync(createTestCase);

            return _mapper.Map<TestCaseDto>(testCase);
        }

        public async Task<TestCaseDto> CreateTestCaseForJsonImportAsync(CreateTestCaseFromProjectImport createTestCase)
        {
            var testCase = await CreateEntityAsync(createTestCase);

            return _mapper.Map<TestCaseDto>(testCase);
        }

        public async Task FetchCustomFieldValuesForTestCasesAsync(List<Guid> testCasesIds, Dictionary<Guid, List<CustomFieldValueEntity>> customFieldValuesMap)
        {
            // A single query fetches the values for every id in the list, rather than one query
            // per test case.
            var testCasesCustomFieldValues = await GetQueryable<CustomFieldValueEntity>()
                                                       .Where(c => testCasesIds.Contains(c.ObjectId))
                                                       .ToListAsync(CancellationToken);
            if (testCasesCustomFieldValues != null && testCasesCustomFieldValues.Count > 0)
            {
                // Values are appended to existing lists, so entries already in the caller's map
                // are kept. Ids with no values get no key at all.
                foreach (var testCaseCustomValue in testCasesCustomFieldValues)
                {
                    if (customFieldValuesMap.ContainsKey(testCaseCustomValue.ObjectId))
                    {
                        var fields = customFieldValuesMap[testCaseCustomValue.ObjectId];
                        fields.Add(testCaseCustomValue);
                        customFieldValuesMap[testCaseCustomValue.ObjectId] = fields;
                    }
                    else
                    {
                        customFieldValuesMap.Add(testCaseCustomValue.ObjectId, new List<CustomFieldValueEntity> { testCaseCustomValue });
                    }
                }
            }
        }

        public async Task<IQueryable<TestCaseEntity>> FetchDynamicTestCases(Guid testSetId)
        {
            _logger.LogDebug(nameof(FetchDynamicTestCases), testSetId);
            var testCases = GetQueryable();
            // The label filter narrows the whole test case query for this test set. The result is
            // still an IQueryable, so nothing runs until the caller enumerates it.
            testCases = await _objectsByLabelFilterProcessor.FilterAsync(testCases, testSetId);
            return testCases;
        }
    }
}
