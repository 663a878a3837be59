/*
 * Applies update commands to test case records and handles their deletion and bulk unlinking. The
 * three update methods share one path: the inherited UpdateEntityAsync changes the entity
 * identified by the command's id, and the result is mapped to a DTO. The automation variant also
 * turns a duplicate unique constraint failure into an error code about an automation id already
 * being linked. Deletion flags matching rows, writing an audit log for each, and queues a
 * background cleanup job. Bulk unlinking resets automation fields inside one transaction unit of
 * work.
 */
using AutoMapper;
using FluentValidation;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Newtonsoft.Json;
using UiPath.Platform.Telemetry.Abstractions;
using UiPath.Scheduler.AspNetCore.Authorization;
using UiPath.Scheduler.Core;
using UiPath.Scheduler.Core.BackgroundTasks;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Attachment.Abstractions;
using UiPath.TestManagementHub.Attachment.Abstractions.DTOs;
using UiPath.TestManagementHub.Attachment.Abstractions.Enums;
using UiPath.TestManagementHub.Attachment.Abstractions.Extensions;
using UiPath.TestManagementHub.Attachment.Abstractions.Settings;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Client.Tenant;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions.Logging;
using UiPath.TestManagementHub.Common.Models;
using UiPath.TestManagementHub.Common.Models.Client;
using UiPath.TestManagementHub.Common.Pagination;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Connectors.ConnectorContract.ServiceInterfaces;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Query;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Services.Client;
using UiPath.TestManagementHub.Platform.Abstractions.UserManagement.DTOs;
using UiPath.TestManagementHub.Search.Abstractions.Commands;
using UiPath.TestManagementHub.Search.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.AuthorizationRequirements;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.QueryModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Settings;
using UiPath.TestManagementHub.TestManagement.Abstractions.Validators;
using UiPath.TestManagementHub.TestManagement.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.TestManagement.Services.Extensions;
using UiPath.TestManagementHub.TestManagement.Services.Impl.Store.Requirements;
using UiPath.TestManagementHub.TestManagement.Services.ServiceInterfaces.Resolution;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.UserManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    public partial class TestCaseService : BaseEntityWithIdService<TestManagementDbContext, TestCaseEntity, TestCaseDto>, ITestCaseService, ICloneService<CloneTestCase>, ITestCaseQueryService
    {
        public async Task<TestCaseDto> UpdateTestCaseAutomationAsync(UpdateTestCaseAutomation updateTestCaseAutomation)
        {
            try
            {
                // Only a CustomDuplicateUniqueConstraintException is translated below; any other
                // failure propagates unchanged.
                var entity = await UpdateEntityAsync(updateTestCaseAutomation, updateTestCaseAutomation.TestCaseId);
                return MapToDto(entity);
            }
            catch (CustomDuplicateUniqueConstraintException e)
            {
                var examplePropertyKeyValuePairs = new Dictionary<string, object>();
                // Every entry of the exception's Data is copied into a string-keyed dictionary,
                // with keys turned into strings by ToString, so the details carry over to the new
                // exception.
                foreach (var key in e.Data.Keys)
                {
                    string? exampleKeyToString = key.ToString();
                    examplePropertyKeyValuePairs.Add(exampleKeyToString, e.Data[key]);
                }

                // Rethrows with an error code specific to automation linking, keeping the original
                // exception as the inner exception along with the copied details.
                throw new CustomDuplicateUniqueConstraintException(ErrorCodes.ResponseError_UpdateTestCaseAutomationId_AutomationId_Already_Linked, e, examplePropertyKeyValuePairs);
            }
        }

        public async Task<TestCaseDto> UpdateTestCaseAutomationNamesAsync(UpdateTestCaseAutomationNames updateTestCaseAutomationNames)
        {
            var entity = await UpdateEntityAsync(updateTestCaseAutomationNames, updateTestCaseAutomationNames.TestCaseId);
            return MapToDto(entity);
        }

        public async Task<TestCaseDto> UpdateTestCaseAsync(UpdateTestCase updateTestCase)
        {
            var entity = await UpdateEntityAsync(updateTestCase, updateTestCase.Id);
            return MapToDto(entity);
        }

        [EnqueueCleanupBackgroudTask]
        public async Task DeleteTestCaseAsync(Guid testCaseId)
        {
            // Matches by id with no project condition here; the query is deferred, so it runs
            // again for the count below.
            var testCasesFromAllProjects = GetQueryable().Where(x => x.Id == testCaseId);

            await testCasesFromAllProjects.ForEachAsync(e =>
            {
                // An audit log is created for each matched entity before its flag is set.
                CreateDeleteAuditLogs(e);

                // Soft delete: the row is flagged rather than removed.
                e.IsDeleted = true;
            }, CancellationToken);

            // Cleanup is queued only when the id matched a row; an unknown id queues nothing and
            // raises no error.
            if (testCasesFromAllProjects.Count() > 0)
            {
                // The job carries the correlation id and tenant key from the current operation
                // context, allows up to 5 retries and has a 600-second timeout.
                await _backgroudTaskService.EnqueueAsync<CleanUpBackgroundTaskHandler>(
                    new ObjectCleanUpArgs() { ObjectType = ObjectType.TestCase, ObjectId = testCaseId },
                    new BackgroundTaskOptions() { CorrelationId = _operationContextAccessor.OperationContext.CorrelationId, TenantId = _operationContextAccessor.OperationContext.TenantKey, MaxRetries = 5, Timeout = TimeSpan.FromSeconds(600) });
            }
        }

        public async Task UnlinkTestCasesBulkAsync(IEnumerable<Guid> testCaseIdsToUnlink)
        {
            // The changes made in the loop below are committed together by CompleteAsync; an
            // exception before that point leaves the unit of work uncompleted when it is disposed.
            using var uow = CreateTransactionUow();

            // Ids that match no row are skipped silently; an empty id list changes nothing but
            // still completes the unit of work.
            await GetQueryable().Where(x => testCaseIdsToUnlink.Contains(x.Id)).ForEachAsync(e =>
            {
                e.IsLinked = false;
                // Unlinking sets the type to NoAutomation and the automation to the default type,
                // so the entity no longer describes a linked automation.
                e.Type = TestCaseType.NoAutomation;
                e.Automation = AutomationTypeExtensions.GetDefaultAutomationType();
            }, CancellationToken);
            await uow.CompleteAsync(CancellationToken);
        }
    }
}
