/*
 * Builds a deferred test-case query from a filter request model by narrowing a base queryable step
 * by step and returning it unexecuted for the caller to page or materialize. Membership is chosen
 * first, from dynamic assignment, a requirement or a test set, with the first that applies
 * winning. Labels, Studio project names, search text, latest result, updater and automation state
 * are then applied in turn, and sorting comes last. The result filter alone runs queries early,
 * fetching the current candidate ids and their latest logs through a scoped log service.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl
{
    public partial class TestCaseService
    {
        public async Task<IQueryable<TestCaseEntity>> FetchFilteredTestCasesQuerable(TestCasesFilterRequestModel testCasesFilterRequestModel)
        {
            // Rewrites the order-by key using the ObjKey and Created constants before OrderBy is
            // read at the end of the method.
            testCasesFilterRequestModel?.TransformOrderByKey(SortingConstants.ObjKey, SortingConstants.Created);

            var queryable = GetQueryable();

            // An empty project id leaves the query unscoped by project.
            if (testCasesFilterRequestModel.ProjectId != Guid.Empty)
            {
                queryable = queryable.Where(tc => tc.ProjectId == testCasesFilterRequestModel.ProjectId);
            }

            if (testCasesFilterRequestModel.OnlyDynamicallyAssigned)
            {
                // The dynamic-assignment query replaces, rather than narrows, the queryable built
                // so far, and this branch reads TestSetId as always set.
                queryable = await FetchDynamicTestCasesQueryableAsync(
                    testCasesFilterRequestModel.TestSetId!.Value);
            }
            else if (testCasesFilterRequestModel.RequirementId != null)
            {
                // An inner join on the assignment table keeps only cases linked to the
                // requirement; the projection back to the test case lets later filters keep
                // working on TestCaseEntity.
                queryable = queryable.Join(GetQueryable<RequirementTestCaseAssignmentEntity>(),
                                                   testCase => testCase.Id,
                                                   assignment => assignment.TestCaseId,
                                                   (testCase, assignment) => new { testCase, assignment })
                                    .Where(h => h.assignment.RequirementId == testCasesFilterRequestModel.RequirementId.Value)
                                    .Select(h => h.testCase);
            }
            else
            if (testCasesFilterRequestModel.TestSetId != null)
            {
                queryable = queryable.Join(GetQueryable<TestSetTestCaseAssignmentEntity>(),
                                   testCase => testCase.Id,
                                   assignment => assignment.TestCaseId,
                                   (testCase, assignment) => new { testCase, assignment })
                    .Where(h => h.assignment.TestSetId == testCasesFilterRequestModel.TestSetId.Value)
                    .Select(h => h.testCase);
            }

            if (queryable == null)
            {
                throw new CustomInvalidOperationException(ApplicationErrorCode.ValidationError, ErrorCodes.Validation_TestManagement_TestCase_ExactlyOneIdCanBePresent);
            }

            if (testCasesFilterRequestModel.Labels?.Length > 0)
            {
                // Blank entries are dropped first, so an array holding only whitespace adds no
                // label filter at all.
                testCasesFilterRequestModel.Labels = testCasesFilterRequestModel.Labels.Where(x => !string.IsNullOrWhiteSpace(x)).ToArray();
                if (testCasesFilterRequestModel.Labels.Length > 0)
                {
                    // A case matches when any one of its labels is in the list, so the labels
                    // combine as OR.
                    queryable = queryable.Where(testCase => testCase.ObjectLabels.Any(label => testCasesFilterRequestModel.Labels.Contains(label.Name)));
                }
            }

            if (testCasesFilterRequestModel.StudioProjectNames?.Length > 0)
            {
                testCasesFilterRequestModel.StudioProjectNames = testCasesFilterRequestModel.StudioProjectNames.Where(x => !string.IsNullOrWhiteSpace(x)).ToArray();
                if (testCasesFilterRequestModel.StudioProjectNames.Length > 0)
                {
                    queryable = queryable.Where(testCase => testCasesFilterRequestModel.StudioProjectNames.Contains(testCase.AutomationProjectName));
                }
            }

            if (!string.IsNullOrWhiteSpace(testCasesFilterRequestModel.Search))
            {
                queryable = HandleSearchRequest(queryable, testCasesFilterRequestModel.Search.Trim());
            }

            if (testCasesFilterRequestModel.ResultTypes?.Length > 0 &&
                testCasesFilterRequestModel.ResultTypes?.Length < 3)
            {
                // The using declaration disposes the scope, and the log service with it, when this
                // block ends.
                using var serviceScope = _serviceScopeFactory.CreateScope();
                var testCaseLogService = serviceScope.ServiceProvider.GetService<Abstractions.ServiceInterfaces.ITestCaseLogService>();

                // This executes the query built so far, so the id list reflects every filter
                // applied above but none of those below.
                var allTestCasesIds = await queryable
                    .Select(tc => tc.Id)
                    .ToListAsync();

                var latestLogsPerTestCase = await testCaseLogService.GetLatestByTestCaseIdsAsync(allTestCasesIds, true);

                var passOrFailTestCaseIds = latestLogsPerTestCase
                    .Select(tcLog => tcLog.TestCaseId)
                    .ToList();

                // For example, with candidates A, B and C, where A's latest log is Passed and B's
                // is Failed, ResultTypes {Passed, None} yields A here and C is added below.
                var filteredTestCaseIds = latestLogsPerTestCase
                    .Where(tcLog => testCasesFilterRequestModel.ResultTypes.Contains(tcLog.Result))
                    .Select(tcLog => tcLog.TestCaseId)
                    .ToList();

                // Cases with no latest log count as None, so they are found by subtracting the
                // logged ids from all candidate ids.
                if (testCasesFilterRequestModel.ResultTypes!.Contains(Result.None))
                {
                    var noResultTestCaseId = allTestCasesIds.Where(id => !passOrFailTestCaseIds.Contains(id)).ToList();
                    filteredTestCaseIds = filteredTestCaseIds.Concat(noResultTestCaseId).ToList();
                }
                
                // The in-memory id list is applied back to the deferred query as a Contains
                // filter, so the following filters and the sort still compose onto it.
                queryable = queryable.Where(tc => filteredTestCaseIds.Contains(tc.Id));
            }

            if (testCasesFilterRequestModel.UpdatedBy != null)
            {
                queryable = queryable.Where(tc => tc.UpdatedBy == (Guid)testCasesFilterRequestModel.UpdatedBy);
            }

            if (testCasesFilterRequestModel.OnlyNotAutomated == true)
            {
                queryable = queryable.Where(p => p.AutomationId == null);
            }

            // Sorting is applied last, on top of every filter above.
            if (!string.IsNullOrWhiteSpace(testCasesFilterRequestModel.OrderBy))
            {
                queryable = queryable.Sort(testCasesFilterRequestModel.OrderBy);
            }

            return queryable;
        }
    }
}
