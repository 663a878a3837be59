/*
 * Answers read-only requirement queries: filtered lists, label searches, lookups by object key,
 * and a report of requirements joined with their test case logs. Each query starts from
 * GetQueryable(), is narrowed through RequirementFilterBuilder or Where clauses, optionally sorted
 * with Sort, and is then paged and mapped by PagingModel.PagingSkipTakeAsync. The execution report
 * first obtains test case logs from ITestCaseLogService and a filtered requirement query. It then
 * pairs them into reported rows and appends the requirements that have no log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.SimpleServiceBus.Abstractions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

[UnitOfWork]
public partial class RequirementService(TestManagementDbContext dbContext, IMapper mapper, ILoggerFactory loggerFactory, IConfiguration configuration, IRequirementApplicationConfigurationProvider applicationConfigurationProvider)
    : BaseEntityWithIdService<TestManagementDbContext, RequirementEntity, RequirementDto>(dbContext, mapper, loggerFactory, configuration, applicationConfigurationProvider), IRequirementService, ICloneService<CloneRequirement>
{
    /// <summary>
    /// Filtering and sorting happen before paging, so Top and Skip count only the requirements that
    /// match the request.
    /// </summary>
    public new async Task<PagingModel<RequirementDto>> GetAllAsync(RequirementsRequestModel requirementsRequestModel)
    {
        var requirements = FetchRequirementsAndApplyFilters(requirementsRequestModel);

        var pagingModel = await PagingModel<RequirementDto>.PagingSkipTakeAsync(_mapper, requirements, requirementsRequestModel.Top, requirementsRequestModel.Skip, CancellationToken);
        return pagingModel;
    }

    public async Task<PagingModel<RequirementDto>> GetByLabelAsync(SearchObjectByLabelsRequestModel searchObjectByLabelsRequestModel, PagingSortingRequestModel pagingSortingRequestModel)
    {
        _logger.LogDebug($"GetByLabelAsync {searchObjectByLabelsRequestModel}");
        // Turning the labels into a set removes duplicates before the limit check, so
        // ["a","a","b"] counts as two labels.
        var labels = searchObjectByLabelsRequestModel.Labels.ToHashSet();
        var maxLimitForObjectCountPerRequest = _applicationConfiguration.MaxObjectCountPerRequest;
        // The comparison is strict: with a maximum of 50, exactly 50 distinct labels pass and 51
        // throw.
        if (labels.Count > maxLimitForObjectCountPerRequest)
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.ItemLimitInRequest, string.Format(ErrorCodes.Validation_Per_Request_Max_Label_Count_Exceeded, maxLimitForObjectCountPerRequest));
        }

        // A requirement matches when at least one of its labels is in the set, so several labels
        // widen the result rather than narrow it. Only requirements of the given project are
        // considered.
        var requirements = GetQueryable().Where(rq => rq.ProjectId == searchObjectByLabelsRequestModel.ProjectId &&
                                                       rq.ObjectLabels.Any(ol => labels.Contains(ol.Name)));
        // Sorting is applied only when OrderBy holds text; a blank value leaves the query unsorted
        // here.
        if (!string.IsNullOrWhiteSpace(pagingSortingRequestModel.OrderBy)) 
        {
            requirements = requirements.Sort(pagingSortingRequestModel.OrderBy); 
        }
        var pagingModel = await PagingModel<RequirementDto>.PagingSkipTakeAsync(_mapper, requirements, pagingSortingRequestModel.Top, pagingSortingRequestModel.Skip, CancellationToken);
        return pagingModel;
    }

    public async Task<RequirementDto> GetByObjKeyAsync(string objKey, Guid projectId)
    {
        // An empty project id is treated as no project, and the lookup falls back to the overload
        // that searches by key alone.
        if (projectId == Guid.Empty) 
        {
            return await GetByObjKeyAsync(objKey);
        }

        var persisted = await GetQueryable().FirstOrDefaultAsync(f => f.ObjKey == objKey && f.ProjectId == projectId, CancellationToken);

        if (persisted == null)
        {
            // The not-found error carries both the key and the project id, so the caller can see
            // which pair failed.
            throw new CustomNotFoundException(ErrorCodes.NotFound_Requirement, new Dictionary<string, object> { { "objKey", objKey }, { "projectId", projectId } }); 
        }

        var dto = Map<RequirementDto>(persisted);
        return dto;
    }

    public async Task<RequirementDto> GetByObjKeyAsync(string objkey)
    {
        // When several requirements share the key, ordering by Created descending returns the most
        // recently created one.
        var persisted = await GetQueryable().Where(requirement => requirement.ObjKey == objkey)
            .OrderByDescending(requirement => requirement.Created)
            .FirstOrDefaultAsync(CancellationToken);
        if (persisted == null)
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_Requirement, new KeyValuePair<string, object>("objKey", objkey));
        }
        var dto = Map<RequirementDto>(persisted);
        return dto;
    }

    public async Task<PagingModel<RequirementByTestExecutionDto>> GetLatestApplicableRequirementsByProjectAsync(RequirementsByTestExecutionRequestModel request)
    {
        // The logs are fetched before the requirement query is built, and both are awaited in
        // sequence.
        var testCasesLogsDtos = await GetTestCaseLogsDtos(request);

        var requirementsRequestQueryable = await FetchRequirementsForExecutionAndApplyFilters(request);

        // Enumerating the logs once into a list gives the join and the exclusion below the same
        // snapshot.
        var reportedTestCases = testCasesLogsDtos.ToList();
        // The join yields one row per matching log. A requirement with three logs therefore
        // appears three times, and rows are ordered by the log's StartTime, newest first.
        var requirementsByTestExecutionQueryable =
            from requirementForRequest in requirementsRequestQueryable
            join testCasesLog in reportedTestCases on requirementForRequest.ObjKey equals testCasesLog.RequirementObjKey
            orderby testCasesLog.StartTime descending
            select new RequirementByTestExecutionDto
            {
                Id = requirementForRequest.Id,
                ObjKey = requirementForRequest.ObjKey,
                Name = requirementForRequest.Name,
                RelatedTestExecutionId = testCasesLog.TestExecutionId,
                IsReported = true,
                LatestTestCaseLog = testCasesLog,
                FeatureFileName = testCasesLog.FeatureFileName,
                FolderPath = testCasesLog.FolderPath
            };

        // These requirement keys mark which requirements were reported, and the second query uses
        // them to exclude those requirements.
        var filteredTestCasesIds = reportedTestCases.Select(testCaseLog => testCaseLog.RequirementObjKey);
        // Each requirement without a matching log appears exactly once, with IsReported false and
        // every log-related field null.
        var requirementsWithoutTestCaseLogs =
            from requirementForRequest in requirementsRequestQueryable
            where filteredTestCasesIds.Contains(requirementForRequest.ObjKey) == false
            select new RequirementByTestExecutionDto
            {
                Id = requirementForRequest.Id,
                ObjKey = requirementForRequest.ObjKey,
                Name = requirementForRequest.Name,
                RelatedTestExecutionId = null,
                IsReported = false,
                LatestTestCaseLog = null,
                FeatureFileName = null,
                FolderPath = null
            };

        // Concat keeps every row without removing duplicates. Paging then applies to the combined
        // sequence, so Skip and Top count both reported and unreported rows.
        var union = requirementsByTestExecutionQueryable.Concat(requirementsWithoutTestCaseLogs);
        var paginatedSource = await PagingModel<RequirementByTestExecutionDto>.PagingSkipTakeAsync(_mapper, union, request.Top, request.Skip, CancellationToken);

        return paginatedSource;
    }

    private async Task<IQueryable<RequirementEntity>> FetchRequirementsForExecutionAndApplyFilters(RequirementsByTestExecutionRequestModel request)
    {
        var this_Queryable = GetQueryable();
        // Every requirement in the result is first restricted to the request's project.
        var requirementsInProjectByFilter = new RequirementFilterBuilder<RequirementEntity>(this_Queryable).FilterByProjectId(request.ProjectId).GetQueryable();

        var requirementsRequestQueryable = requirementsInProjectByFilter;
        // Without any filter, all requirements of the project remain. With a filter, only those
        // whose ObjKey appears in the first element of the returned tuple are kept, and the second
        // element is discarded.
        if (request.RequirementsOption.FilterOption.IsAnyFilterApplied)
        {
            var (filteredTestCasesIds, _) = await GetReportedTestCasesExecutionsDtosByFilters(request.RequirementsOption.FilterOption);
            requirementsRequestQueryable = from requirement in requirementsInProjectByFilter
                                           join testCaseId in filteredTestCasesIds on requirement.ObjKey equals testCaseId
                                           select requirement;
        }

        // Unlike GetByLabelAsync, the sort is applied here whatever OrderBy holds.
        var requirementsByTestExecutionQueryable = requirementsRequestQueryable.Sort(request.OrderBy);
        return requirementsByTestExecutionQueryable;
    }

    private async Task<IEnumerable<TestCaseLogDto>> GetTestCaseLogsDtos(RequirementsByTestExecutionRequestModel request)
    {
        // The two id collections returned for the filter option are passed on as the reported and
        // out-of-project reported execution ids.
        var (filteredReportedTestExecutionsIds, filteredOutOfProjectReportedTestCaseExecutionsIds) = await GetReportedTestCasesExecutionsDtosByFilters(request.RequirementsOption.FilterOption);
        // The filter option combines the request's own filter values with the id collections
        // computed above. The log service therefore receives project, executions, blocking level
        // and flaky-test settings in one object.
        var filterOption = new TestCaseLogsFilterOption
        {
            ProjectId = request.ProjectId,
            TestExecutionIds = request.RequirementsOption.FilterOption.TestExecutionIds,
            ExecutionFilter = request.RequirementsOption.FilterOption.ExecutionFilter,
            ReportedTestExecutionsIds = filteredReportedTestExecutionsIds,
            ReportedOutOfProjectTestExecutionsIds = filteredOutOfProjectReportedTestCaseExecutionsIds,
            TestCaseBlockingLevel = request.RequirementsOption.FilterOption.TestCaseBlockingLevel,
            IsIncludeFlakyFilteredTestCases = request.RequirementsOption.FilterOption.IncludeFlakyTests
        };

        // The log lookup is delegated to ITestCaseLogService, obtained through Intent.
        var testCasesLogsDtos = await Intent<ITestCaseLogService>().GetTestCaseLogsByTestExecutionIds(filterOption);
        return testCasesLogsDtos;
    }

    private IQueryable<RequirementEntity> FetchRequirementsAndApplyFilters(RequirementsRequestModel filterRequest)
    {
        var queryable = GetQueryable();

        var filterBuilder = new RequirementFilterBuilder<RequirementEntity>(queryable);
        // Filters are chained in a fixed order: folder key within the project, labels, requirement
        // state, then search text. Each step works on the query left by the previous one.
        var requirements = filterBuilder.FilterByRequirementFolderKey(filterRequest.ProjectId, filterRequest.RequirementFolderKey)
                                        .FilterByObjectLabels(filterRequest.LabelsFilterOption)
                                        .FilterByRequirementState(filterRequest.RequirementState)
                                        .FilterBySearch(filterRequest.SearchText)
                                        .GetQueryable();

        // Sorting comes last so that it applies to the fully filtered set.
        requirements = requirements.Sort(filterRequest.OrderBy);
        return requirements;
    }

    public async Task<PagingModel<RequirementDto>> GetRequirementsByFilterAsync(RequirementsRequestModel filterRequest)
    {
        // This call is awaited before the query is built, so any change it makes to filterRequest
        // is seen by the filters. This step is the only difference from GetAllAsync.
        await HandleGlobalSearchAndAttachIdInTextAsPropertyAsync(filterRequest);
        var requirements = FetchRequirementsAndApplyFilters(filterRequest);
        var pagingModel = await PagingModel<RequirementDto>.PagingSkipTakeAsync(_mapper, requirements, filterRequest.Top, filterRequest.Skip, CancellationToken);

        return pagingModel;
    }
}
