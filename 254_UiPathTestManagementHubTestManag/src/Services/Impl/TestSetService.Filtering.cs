/*
 * Builds a filtered, sorted and paged list of one project's test sets from a request model. Each
 * optional criterion narrows the same IQueryable in turn, so the filters only combine into one
 * query that runs when the paging helper applies the request's Top and Skip, with the mapper, to
 * produce TestSetDto pages.
 */
using System.Security;
using AutoMapper;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using UiPath.Scheduler.Core.Transactions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Constants;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public partial class TestSetService : BaseEntityWithIdService<TestManagementDbContext, TestSetEntity, TestSetDto>, ITestSetService, ICloneService<CloneTestSet>
{
	public async Task<PagingModel<TestSetDto>> GetFilteredTestSetsAsync(
		TestSetsFilterRequestModel testSetsFilterRequestModel)
	{
		testSetsFilterRequestModel?.TransformOrderByKey(SortingConstants.ObjKey, SortingConstants.Created);
		// With no ID list, every test set in the project qualifies; with one, IDs are matched by
		// their string form, so the list must hold IDs formatted as Guid or int ToString would
		// write them.
		IQueryable<TestSetEntity> filteredTestSetsQuery = testSetsFilterRequestModel?.TestSetIds == null
			? GetQueryable().Where(testSet => testSet.ProjectId == testSetsFilterRequestModel.ProjectId)
			: GetQueryable()
				.Where(testSet => testSet.ProjectId == testSetsFilterRequestModel.ProjectId &&
				                  testSetsFilterRequestModel.TestSetIds.Contains(testSet.Id.ToString()));

		if (!string.IsNullOrWhiteSpace(testSetsFilterRequestModel.Search))
		{
			// The search text is trimmed first, so "  smoke " searches for "smoke".
			filteredTestSetsQuery =
				HandleSearchRequest(filteredTestSetsQuery, testSetsFilterRequestModel.Search.Trim());
		}

		if (testSetsFilterRequestModel.Labels is { Length: > 0 })
		{
			// Blank entries are removed and written back to the request; if only blanks were sent,
			// such as ["", " "], no label filter is applied at all.
			testSetsFilterRequestModel.Labels = testSetsFilterRequestModel.Labels.Where(x => !string.IsNullOrWhiteSpace(x)).ToArray();
			if (testSetsFilterRequestModel.Labels is { Length: > 0 })
			{
				// A test set matches when any one of its labels is in the list, so labels combine
				// as OR, not AND.
				filteredTestSetsQuery = filteredTestSetsQuery
					.Where(testSet => testSet.ObjectLabels.Any(label =>
						testSetsFilterRequestModel.Labels.Contains(label.Name)));
			}
		}

		if (testSetsFilterRequestModel.Sources?.Any() == true)
		{
			filteredTestSetsQuery = filteredTestSetsQuery
				.Where(testSet => testSetsFilterRequestModel.Sources.Contains(testSet.Source));
		}

		if (testSetsFilterRequestModel.UpdatedBy.HasValue)
		{
			filteredTestSetsQuery = filteredTestSetsQuery
				.Where(testSet => testSet.UpdatedBy == testSetsFilterRequestModel.UpdatedBy.Value);
		}

		if (!string.IsNullOrWhiteSpace(testSetsFilterRequestModel.OrderBy))
		{
			// Without an OrderBy value the query is paged with no explicit ordering.
			filteredTestSetsQuery = filteredTestSetsQuery.Sort(testSetsFilterRequestModel.OrderBy);
		}

		return await PagingModel<TestSetDto>.PagingSkipTakeAsync(_mapper, filteredTestSetsQuery,
			testSetsFilterRequestModel.Top, testSetsFilterRequestModel.Skip, CancellationToken);
	}
}
