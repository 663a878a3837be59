/*
 * Looks up test sets for reads. Each method queries entities through GetQueryable, maps the match
 * to TestSetDto with AutoMapper, and throws a validation or not-found exception instead of
 * returning null. Label search filters by project and by shared label names, then optionally sorts
 * and pages the result. A key lookup with an empty project ID falls back to the key-only search,
 * which picks the most recently created match.
 */
using System.Linq.Expressions;
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public partial class TestSetService : BaseEntityWithIdService<TestManagementDbContext, TestSetEntity, TestSetDto>,
    ITestSetService,
    ICloneService<CloneTestSet>
{
    public async Task<TestSetDto> GetById(Guid testSetId)
    {
        _logger.LogDebug($"GetById {testSetId}");
        // The entity fetch is delegated with its second argument set to true, and the result is
        // mapped straight to the DTO.
        var testSets = _mapper.Map<TestSetDto>(await GetTestSetEntityByIdAsync(testSetId, true));

        return testSets;
    }

    public async Task<PagingModel<TestSetDto>> GetByLabelAsync(
        SearchObjectByLabelsRequestModel searchObjectByLabelsRequestModel,
        PagingSortingRequestModel pagingSortingRequestModel)
    {
        _logger.LogDebug($"GetByLabelAsync {searchObjectByLabelsRequestModel}");

        // Converting to a set drops duplicate labels, so the limit below counts distinct names.
        // For example, ["a","a","b"] counts as 2.
        HashSet<string>? labels = searchObjectByLabelsRequestModel.Labels.ToHashSet();

        // Rejects too many distinct labels against the configured per-request maximum before any
        // query runs.
        if (labels.Count > this._applicationConfiguration.MaxObjectCountPerRequest)
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.ValidationError,
                string.Format(ErrorCodes.Validation_Per_Request_Max_Label_Count_Exceeded,
                    this._applicationConfiguration.MaxObjectCountPerRequest));
        }

        //Use labels to filter records in db.
        IQueryable<TestSetEntity> query = GetQueryable()
                .Where(ts => ts.ProjectId == searchObjectByLabelsRequestModel.ProjectId &&
                             ts.ObjectLabels.Any(ol => labels.Contains(ol.Name)));

        // Check if any orderBy instruction was provided
        if (!string.IsNullOrWhiteSpace(pagingSortingRequestModel.OrderBy))
        {
            // Sorting is applied only when a non-blank order clause is given; otherwise no
            // explicit ordering is added before paging.
            query = query.Sort(pagingSortingRequestModel.OrderBy);
        }

        // A test set matches when at least one of its labels is in the set, so labels combine as
        // OR within the given project. Top and Skip then select the page.
        PagingModel<TestSetDto> testSetsQueryable = await PagingModel<TestSetDto>.PagingSkipTakeAsync(_mapper, query,
            pagingSortingRequestModel.Top,
            pagingSortingRequestModel.Skip, CancellationToken);

        return testSetsQueryable;
    }

    public async Task<TestSetDto> GetByObjKeyAndProjectIdAsync(string objKey, Guid projectId)
    {
        // Blank or whitespace-only keys are rejected before any lookup.
        if (string.IsNullOrWhiteSpace(objKey))
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.ValidationError,
                ErrorCodes.Validation_ObjectKey_Cannot_Be_Empty);
        }

        // Guid.Empty as the project ID means the key is searched across all projects through
        // GetByObjKeyAsync.
        if (projectId == default)
        {
            TestSetDto testSetDto = await GetByObjKeyAsync(objKey);
            return testSetDto;
        }

        TestSetEntity? testSet = await GetQueryable()
            .FirstOrDefaultAsync(f => f.ObjKey == objKey && f.ProjectId == projectId, this.CancellationToken);

        if (testSet == null)
        {
            // The not-found error carries both the key and the project ID.
            throw new CustomNotFoundException(ErrorCodes.NotFound_TestSet, new Dictionary<string, object>()
            {
                { nameof(objKey), objKey },
                { nameof(projectId), projectId },
            });
        }

        return _mapper.Map<TestSetDto>(testSet);
    }

    public async Task<TestSetDto> GetByObjKeyAsync(string objkey)
    {
        _logger.LogDebug("GetByKey " + objkey);
        // When several test sets share the key, the one with the latest Created value is returned.
        TestSetEntity? testSet = await GetQueryable().Where(testSet => testSet.ObjKey == objkey)
            .OrderByDescending(testSet => testSet.Created).FirstOrDefaultAsync(this.CancellationToken);
        if (testSet == null)
        {
            throw new CustomNotFoundException(ErrorCodes.NotFound_TestSet,
                new KeyValuePair<string, object>("objKey", objkey));
        }

        return _mapper.Map<TestSetDto>(testSet);
    }

}
