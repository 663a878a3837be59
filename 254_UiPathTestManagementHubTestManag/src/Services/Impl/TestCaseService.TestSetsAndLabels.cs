/*
 * Answers two read queries for test cases by joining test cases and test sets through the
 * assignment rows that link them. One query lists the test sets a given test case belongs to and
 * maps them to DTOs. The other finds the test sets that contain any test case carrying one of the
 * requested labels within a project.
 */
using System.Linq.Expressions;
using AutoMapper;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Search.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;
using JsonException = Newtonsoft.Json.JsonException;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public partial class TestCaseService : BaseEntityWithIdService<TestManagementDbContext, TestCaseEntity, TestCaseDto>, ITestCaseService, ICloneService<CloneTestCase>, ITestCaseQueryService
{
    public async Task<IEnumerable<TestSetDto>> GetTestCaseTestSets(Guid testCaseId)
    {
        // The inner join keeps only test sets that have an assignment to this test case, so a test
        // case with no assignments yields an empty list; sorting by Created returns the sets in
        // creation order.
        var sets = await GetQueryable<TestSetEntity>()
            .Join(GetQueryable<TestSetTestCaseAssignmentEntity>()
                , testSet => testSet.Id, testSetTestCaseAssignment => testSetTestCaseAssignment.TestSetId,
                (testSet, testSetTestCaseAssignment) => new { testSet, testSetTestCaseAssignment })
            .Where(assignment => assignment.testSetTestCaseAssignment.TestCaseId == testCaseId)
            .OrderBy(assignment => assignment.testSet.Created)
            .Select(assignment => assignment.testSet)
            .ToListAsync(CancellationToken);

        return _mapper.Map<IEnumerable<TestSetDto>>(sets);
    }

    public async Task<IEnumerable<Guid>> SearchTestCaseByLabels(SearchObjectByLabelsRequestModel searchObjectByLabelsRequestModel)
    {
        var testCaseQueryable = GetQueryable<TestCaseEntity>();
        // A test case matches when at least one of its labels is in the request's list, so an
        // empty list matches nothing. Matches are then projected to their assignments' test set
        // ids, and a case with no assignment contributes none.
        var testCaseIds = await testCaseQueryable
            .Where(testCase =>
                testCase.ObjectLabels.Any(
                        label => searchObjectByLabelsRequestModel.Labels.Contains(label.Name))
                    && testCase.ProjectId == searchObjectByLabelsRequestModel.ProjectId)
            .Join(GetQueryable<TestSetTestCaseAssignmentEntity>(), 
                testCase => testCase.Id,
                testSetTestCaseAssignment => testSetTestCaseAssignment.TestCaseId,
                (testCase, testSetTestCaseAssignment) => testSetTestCaseAssignment.TestSetId)
            .Distinct()
            .ToListAsync(CancellationToken);
        return testCaseIds;
    }
}
