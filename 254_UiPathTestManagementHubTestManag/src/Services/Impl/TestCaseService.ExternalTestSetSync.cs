/*
 * Asks for external test sets tied to a test case to be resynchronized, and records the newest
 * child version of a test case in the domain context. HandleProjectExistance chooses which
 * external test sets to send in a SynchronizeExternalTestSets bus command, and sends nothing when
 * the list is empty. DisableProjectFilter finds the test case by automation id with project
 * filtering turned off, then hands it to HandleProjectExistance. Retry runs its lookup and context
 * update again when SQL reports the database is in recovery mode.
 */
using System.Linq.Expressions;
using UiPath.Orchestrator.Client.Models;
using UiPath.TestManagementHub.WebApiCommon.Service;
using Microsoft.AspNetCore.JsonPatch;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Constants;
using UiPath.TestManagementHub.Attachment.Abstractions.Types;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Configuration;
using UiPath.TestManagementHub.Common.ExceptionHandling.Exceptions;
using UiPath.TestManagementHub.Common.Caching;
using UiPath.TestManagementHub.Common.Constants;
using UiPath.TestManagementHub.Common.Repository;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Filters;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Helpers;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Types.ProjectSettings;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Abstraction;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Entitites;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Types;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Workers;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Notification.Abstractions.Models.Payloads;
using UiPath.TestManagementHub.Notification.Abstractions.Models;
using UiPath.TestManagementHub.Search.Abstractions.Model;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.Connectors;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Constants;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.MessageBusEvents;
using UiPath.TestManagementHub.TestManagement.Abstractions.ModelTypes.Impl.Import;
using UiPath.TestManagementHub.TestManagement.Abstractions.Notifications;
using UiPath.TestManagementHub.TestManagement.Abstractions.Queries;
using UiPath.TestManagementHub.TestManagement.Abstractions.ResourceBundle;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.TestManagement.Abstractions.ModelTypes.Impl;
using UiPath.TestManagementHub.TestManagement.Abstractions.ModelTypes.Impl.Export;
using Action = UiPath.TestManagementHub.TestManagement.Domain.Action;
using Microsoft.EntityFrameworkCore;
using Microsoft.Data.SqlClient;
using UiPath.TestManagementHub.TestManagement.Abstractions.ModelTypes.Impl.Export.Json;
using UiPath.TestManagementHub.TestManagement.Domain.Extensions;
using UiPath.TestManagementHub.UserManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.UserManagement.Domain;
using UiPath.Platform.ResourceHandling;
using UiPath.TestManagementHub.Common.Worker;
using UiPath.TestManagementHub.Search;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Types.Entities;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Workers.Worker;
using UiPath.TestManagementHub.Notification.Abstractions;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs.Authorization;
using UiPath.TestManagementHub.TestManagement.Abstractions.Utilities;
using UiPath.TestManagementHub.TestManagement.Domain.Connectors;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public partial class TestCaseService : BaseEntityWithIdService<TestManagementDbContext, TestCaseEntity, TestCaseDto>,
    ITestCaseService, ICloneService<CloneTestCase>, ITestCaseQueryService
{
    public async Task HandleProjectExistance(TestCaseEntity testCaseEntity)
    {
        // An automated test case (non-null AutomationId) takes in every external test set in its
        // project, assigned or not; a manual one takes in only the sets it is assigned to.
        if (testCaseEntity.AutomationId != null)
        {
            // The ExternalTestSetId != null filter is what makes .Value safe in the projection;
            // each pair carries the external id and the Source it came from.
            var externalTestSetUniqueIds = await GetQueryable<TestSetEntity>()
                .Where(testset => testset.ProjectId == testCaseEntity.ProjectId && testset.ExternalTestSetId != null)
                .Select(testset => new Tuple<Guid, Source>(testset.ExternalTestSetId.Value, testset.Source))
                .ToListAsync(CancellationToken);

            // An empty result sends no command, so projects without external test sets cause no
            // bus traffic.
            if (externalTestSetUniqueIds.Any())
                await _simpleServiceBus.Send(new SynchronizeExternalTestSets
                {
                    ProjectId = testCaseEntity.ProjectId,
                    ExternalTestSetIds = externalTestSetUniqueIds.Select(t => (t.Item1, t.Item2))
                }.UseCommandContext(_operationContextAccessor));
        }
        else
        {
            // The join through assignments limits the result to test sets that contain this test
            // case, still restricted to the case's own project and to sets that have an external
            // id.
            var externalTestSetUniqueIds = await GetQueryable<TestSetTestCaseAssignmentEntity>()
                .Join(GetQueryable<TestSetEntity>(), assignment => assignment.TestSetId, testset => testset.Id,
                    (assignment, testset) => new {
                        assignment, testset
                    })
                .Where(t => t.testset.ProjectId == testCaseEntity.ProjectId && t.assignment.TestCaseId == testCaseEntity.Id && t.testset.ExternalTestSetId != null)
                .Select(t => new Tuple<Guid, Source>(t.testset.ExternalTestSetId.Value, t.testset.Source))
                .ToListAsync(CancellationToken);

            // The command has the same shape as in the automated branch, and UseCommandContext
            // attaches the current operation context before sending.
            if (externalTestSetUniqueIds.Any())
                await _simpleServiceBus.Send(new SynchronizeExternalTestSets
                {
                    ProjectId = testCaseEntity.ProjectId,
                    ExternalTestSetIds = externalTestSetUniqueIds.Select(t => (t.Item1, t.Item2))
                }.UseCommandContext(_operationContextAccessor));
        }
    }

    /// <summary>
    /// Because project filtering is off inside the scope, the test case can be found by automation
    /// id alone, without knowing its project.
    /// </summary>
    public async Task DisableProjectFilter(Guid automationId)
    {
        //we need this, because packages do not send projectId
        using var _ = _operationContextAccessor.SetScoped(op => op.WithProjectFilteringDisabled());
        {
            // The query has no ordering, so if several test cases share this automation id, which
            // one is returned is not fixed.
            var testCaseEntity = await GetQueryable().FirstOrDefaultAsync(tc => tc.AutomationId == automationId, CancellationToken);
            // When no test case has this automation id, nothing is synchronized.
            if (testCaseEntity != null)
                await HandleProjectExistance(testCaseEntity);
        }
    }

    private async Task Retry(Guid testCaseId)
    {
        // The whole lambda, query included, runs again on a retry. The retryCondition limits
        // retries to failures whose inner SqlException carries the DatabaseIsInRecoveryMode
        // number, and any other exception is not retried here.
        await Helper.Retry.IfThrowsAsync(async () =>
        {
            // This picks the child row with the highest Version among rows whose ParentId is
            // testCaseId. For example, children at versions 1, 2 and 3 yield the id of version 3,
            // and no children yield Guid.Empty.
            var newLatestTestCaseVersion = await GetQueryable().Where(tc => tc.ParentId == testCaseId)
                .OrderByDescending(tc => tc.Version).Select(t => t.Id)
                .FirstOrDefaultAsync(CancellationToken);

            await _serviceUtilities.DomainContextParser.Parse(async domainContext =>
            {
                // Guid.Empty (default) means no child version exists, so the message is added
                // without LatestTestCaseVersionId set instead of carrying an empty id.
                if (newLatestTestCaseVersion == default)
                    domainContext.AddContextMessage<LatestTestCaseVersionDomainContext>(new());
                else
                    domainContext.AddContextMessage<LatestTestCaseVersionDomainContext>(new() { LatestTestCaseVersionId = newLatestTestCaseVersion });
            });
        }, _serviceUtilities.Logger, retryCondition: (exc) => exc.GetFirstInnerExceptionOfType<SqlException>(SqlErrors.DatabaseIsInRecoveryMode)?.Number == SqlErrors.DatabaseIsInRecoveryMode);
    }
}
