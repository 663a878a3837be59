/*
 * Looks up test cases from GetQueryable by automation GUID: reading one case's automation id,
 * loading one case as a DTO with an optional not-found error, or projecting a project's cases
 * whose automation ids are in a list.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public partial class TestCaseService : BaseEntityWithIdService<TestManagementDbContext, TestCaseEntity, TestCaseDto>,
    ITestCaseService, ICloneService<CloneTestCase>, ITestCaseQueryService
{
    /// <summary>
    /// Filters on the case's own Id and returns its AutomationId; null if no row matches or the id
    /// is unset, and an exception if several rows match.
    /// </summary>
    public async Task<Guid?> FindIdByAutomationId(Guid id)
    {
        return await GetQueryable()
            .Where(tc => tc.Id == id)
            .Select(tc => tc.AutomationId)
            .SingleOrDefaultAsync(cancellationToken: CancellationToken);
    }


    public async Task<TestCaseDto?> FindByAutomationIdAsync(Guid automationId, bool throwNotFound = false)
    {
        // FirstOrDefault does not throw on duplicate automation ids; it takes whichever match
        // comes first.
        var testCaseEntity = await GetQueryable()
            .Where(tc => tc.AutomationId == automationId)
            .FirstOrDefaultAsync(CancellationToken);

        // With throwNotFound false, a missing case is no error and the null entity is passed to
        // the mapper.
        if (testCaseEntity is null && throwNotFound)
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_TestCase, new KeyValuePair<string, object>("automationId", automationId));
        }

        return _mapper.Map<TestCaseDto>(testCaseEntity);
    }

    public async Task<IEnumerable<TestCaseDto>> GetByAutomationIdsAsync(Guid projectId, IList<Guid> automationIds)
    {
        // Returning early on an empty list skips the database query.
        if (automationIds.Count == 0)
        {
            return Enumerable.Empty<TestCaseDto>();
        }

        var mappedItems = GetQueryable()
            .Where(testCase => testCase.ProjectId == projectId && testCase.AutomationId != null && automationIds.Contains(testCase.AutomationId!.Value));

        // ProjectTo puts the DTO mapping into the query, so ids {A, B} with only A in this project
        // yield one DTO.
        var mappedTestCases = await _mapper.ProjectTo<TestCaseDto>(mappedItems).ToListAsync(CancellationToken);

        return mappedTestCases;
    }
}
