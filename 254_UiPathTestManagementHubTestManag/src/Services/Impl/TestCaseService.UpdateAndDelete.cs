/*
 * Updates, unlinks, patches and deletes test cases, and answers queries about a test case's
 * requirement and test set assignments and its Studio project names. Most write methods pass a
 * command and the target id to the base class's UpdateEntityAsync, PatchEntityAsync or
 * DeleteEntityAsync, then turn the returned entity into a DTO with MapToDto. The batch methods
 * work differently. UnlinkBatchAsync edits every matched entity inside one transactional unit of
 * work. BulkDeleteAsync calls DeleteAsync once per id and counts failures instead of stopping.
 * Read methods build EF Core queries from GetQueryable and run them with the service's
 * CancellationToken; the paged ones hand the query to PagingModel for Skip/Take.
 */
using AutoMapper;
using AutoMapper.QueryableExtensions;
using Lucene.Net.Search;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.Services;


namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public partial class TestCaseService : BaseEntityWithIdService<TestManagementDbContext, TestCaseEntity, TestCaseDto>, ITestCaseService,
    ICloneService<CloneTestCase>, ITestCaseQueryService
{
    public async Task<TestCaseDto> GetByObjKeyAndProjectIdAsync(string objKey, Guid projectId)
    {
        // An empty project id means no project scope, so the lookup falls back to matching the
        // object key across all projects.
        if (projectId == Guid.Empty)
        {
            return await GetByObjKeyAsync(objKey);
        }

        // The query has no ordering, so if several rows share the key and project,
        // FirstOrDefaultAsync returns whichever the database yields first.
        var entity = await GetQueryable()
            .Where(f => f.ObjKey == objKey && f.ProjectId == projectId).FirstOrDefaultAsync(CancellationToken);

        if (entity is null)
        {
            // Both lookup values go into the exception data, so the not-found error shows which
            // key and project pair failed.
            throw new CustomNotFoundException(ErrorCodes.NotFound_TestCase, new Dictionary<string, object>
            {
                {"objKey", objKey},
                {"projectId", projectId},
            });
        }

        return MapToDto(entity);
    }

    public Task UnlinkAsync(UnlinkTestCase unlinkTestCase)
    {
        // Returns the base update task directly without awaiting it, because nothing needs mapping
        // afterwards.
        return UpdateEntityAsync(unlinkTestCase, unlinkTestCase.Id);
    }

    public async Task UnlinkBatchAsync(IEnumerable<Guid> testCaseIdsToUnlink)
    {
        // The unit of work covers the whole batch, and CompleteAsync is called only after every
        // matched entity has been modified.
        using var uow = CreateTransactionUow();
        // Ids with no matching row are skipped silently. The query is deferred and runs only when
        // ForEachAsync enumerates it.
        var entities = GetQueryable().Where(x => testCaseIdsToUnlink.Contains(x.Id));
        await entities.ForEachAsync(x =>
            {
                // Clearing both the connector id and the foreign reference detaches the test case
                // from the external tool. AsUpdated then stamps the change with the current
                // operation context.
                x.ConnectorTestCaseId = null;
                x.ForeignReference = null;
                x.AsUpdated(_operationContextAccessor);
            },
            cancellationToken: CancellationToken);

        await uow.CompleteAsync(CancellationToken);
    }

    public async Task<TestCaseDto> UpdateAsync(UpdateTestCase updateTestCase)
    {
        var entity = await UpdateEntityAsync(updateTestCase, updateTestCase.Id);
        return MapToDto(entity);
    }


    public async Task<TestCaseDto> UpdateTestCaseAutomationAsync(UpdateTestCaseAutomation updateTestCaseAutomation)
    {
        try
        {
            // The automation update is keyed by TestCaseId rather than an Id property on the
            // command.
            var entity = await UpdateEntityAsync(updateTestCaseAutomation, updateTestCaseAutomation.TestCaseId);
            return MapToDto(entity);
        }
        catch (CustomDuplicateUniqueConstraintException ex)
        {
            // Copies the original exception data with keys converted to strings, so the rethrown
            // error keeps the same details under a more specific error code.
            var data = new Dictionary<string, object>();
            foreach (var key in ex.Data?.Keys)
            {
                var strKey = key.ToString();
                data.Add(strKey, ex.Data[key]);
            }

            throw new CustomDuplicateUniqueConstraintException(ErrorCodes.ResponseError_UpdateTestCaseAutomationId_AutomationId_Already_Linked, ex, data);
        }
    }

    public async Task<TestCaseDto> UpdateTestCaseAutomationNamesAsync(UpdateTestCaseAutomationNames updateTestCaseAutomationNames)
    {
        var entity = await UpdateEntityAsync(updateTestCaseAutomationNames, updateTestCaseAutomationNames.TestCaseId);
        return MapToDto(entity);
    }

    public async Task PatchAsync(Patch<TestCaseDto> patchCommand, bool allowExternalEntity = true)
    {
        // The flag is stored in the context data before patching, so the later PatchEntityAsync
        // call can read it.
        SetContextData(AllowExternalEntityProperty, allowExternalEntity);
        // AutoMapper converts the DTO-level JSON patch into one that targets the entity, and that
        // patch is the one actually applied.
        var patcher = _mapper.Map<JsonPatchDocument<TestCaseEntity>>(patchCommand.PatchDocument);

        await PatchEntityAsync(patchCommand, patcher, patchCommand.Id);
    }

    public Task TrackModificationAsync(TrackModification trackModification)
    {
        // Modification tracking targets the entity named by ObjectId.
        return UpdateEntityAsync(trackModification, trackModification.ObjectId);
    }

    public async Task<IEnumerable<Guid>> GetAssignedConnectorRequirementIdsAsync(Guid testCaseId)
    {
        // The requirements assigned to the test case that are linked to the external tool.
        return await GetQueryable<RequirementTestCaseAssignmentEntity>()
            .Where(elem => elem.TestCaseId == testCaseId
                && elem.Requirement.ConnectorRequirementId != Guid.Empty
                && elem.Requirement.ConnectorRequirementId != null)
            .Select(col => col.RequirementId)
            .ToListAsync(CancellationToken);
    }

    public async Task<IEnumerable<Guid>> GetAssignedRequirementIdsAsync(Guid testCaseId)
    {
        // Unlike the connector variant above, this returns every assigned requirement id, whether
        // or not the requirement is linked externally.
        return await GetQueryable<RequirementTestCaseAssignmentEntity>().Where(elem => elem.TestCaseId == testCaseId)
            .Select(col => col.RequirementId)
            .ToListAsync(CancellationToken);
    }



    public Task DeleteAsync(DeleteTestCase deleteTestCase)
    {
        return DeleteEntityAsync(deleteTestCase, deleteTestCase.Id);
    }


    public async Task<BulkDeleteResponseDto> BulkDeleteAsync(BulkDeleteRequestDto bulkReqPayload)
    {
        var maxLimit = _applicationConfiguration.MaxObjectCountPerRequest;
        // The whole request is rejected before anything is deleted. For example, with a limit of
        // 100, a request with 101 ids deletes none.
        if (bulkReqPayload.Ids.Length > maxLimit)
        {
            throw new CustomInvalidOperationException(Common.Exceptions.ApplicationErrorCode.Validation_InvalidParameter_InCurrentContext, string.Format(System.Globalization.CultureInfo.InvariantCulture, ErrorCodes.Validation_BulkOperation_Max_TestCase_Count, maxLimit));
        }

        var exceptions = new List<Exception>();
        // Each id is deleted separately, and a failure is recorded but does not stop the loop.
        // Deletes that already succeeded stay in place.
        foreach (var id in bulkReqPayload.Ids)
        {
            var delete = new DeleteTestCase { Id = id };
            // Each generated delete command carries the correlation id of the current operation,
            // so all its effects trace back to one request.
            delete.CorrelationId = _operationContextAccessor.OperationContext.CorrelationId;
            try
            {
                await DeleteAsync(delete);
            }
            catch (Exception ex)
            {
                exceptions.Add(ex);
            }
        }

        if (exceptions.Count > 0)
        {
            // All failures are logged together in one entry and are not rethrown. The caller
            // learns of them only through the Failed count.
            _logger.LogError("{Command}, Number of exceptions = {ErrorCount}, exceptions: {Errors}", nameof(DeleteTestCase), exceptions.Count, exceptions);
        }

        // Passed is derived from the id count. For example, 10 ids with 3 failures gives Failed =
        // 3 and Passed = 7. Duplicate ids are counted once per occurrence.
        return new BulkDeleteResponseDto
        {
            Failed = exceptions.Count,
            Passed = bulkReqPayload.Ids.Length - exceptions.Count,
        };
    }

    public async Task<PagingModel<string>> GetStudioProjectNamesAsync(StudioProjectsFilterRequestModel studioProjectsFilterRequestModel)
    {
        var testCases = GetQueryable();

        // The project filter applies only when a project id is supplied. Otherwise names come from
        // test cases in every project.
        if (studioProjectsFilterRequestModel.ProjectId.HasValue)
            testCases = testCases.Where(tc => tc.ProjectId == studioProjectsFilterRequestModel.ProjectId.Value);

        // Blank automation project names are dropped, and Distinct ensures each name appears once
        // before paging.
        IQueryable<string> studioProjectNames =
            testCases.Where(tc => !string.IsNullOrWhiteSpace(tc.AutomationProjectName))
                .Select(tc => tc.AutomationProjectName).Distinct();

        // The search term is a prefix match, not a substring match.
        if (!string.IsNullOrWhiteSpace(studioProjectsFilterRequestModel.Search))
            studioProjectNames = studioProjectNames.Where(name => name.StartsWith(studioProjectsFilterRequestModel.Search));

        return await PagingModel<string>.PagingSkipTakeAsync(_mapper,
            studioProjectNames,
            studioProjectsFilterRequestModel.Top,
            studioProjectsFilterRequestModel.Skip,
            CancellationToken);
    }

    public async Task<PagingModel<TestCaseDto>> GetFilteredTestCasesAsync(TestCasesFilterRequestModel testCasesFilterRequestModel)
    {
        // Building the filter is delegated to FetchFilteredTestCasesQuerable. This method only
        // pages the result using Top and Skip.
        var testCases = await FetchFilteredTestCasesQuerable(testCasesFilterRequestModel);

        return await PagingModel<TestCaseDto>.PagingSkipTakeAsync(_mapper, testCases, testCasesFilterRequestModel.Top, testCasesFilterRequestModel.Skip, CancellationToken);
    }

    public async Task<IEnumerable<TestSetDto>> GetTestSetsByTestCaseIdAsync(Guid testCaseId)
    {
        // Returns one TestSetDto for each assignment row linking the test case to a test set.
        return await GetQueryable<TestSetTestCaseAssignmentEntity>().Where(elem => elem.TestCaseId == testCaseId)
            .Include(field => field.TestSet)
            .Select(col => _mapper.Map<TestSetDto>(col.TestSet))
            .ToListAsync(CancellationToken);
    }

    public async Task<IEnumerable<RequirementDto>> GetRequirementsByTestCaseIdAsync(Guid testCaseId)
    {
        // Returns one RequirementDto for each requirement assignment row of the test case.
        return await GetQueryable<RequirementTestCaseAssignmentEntity>().Where(elem => elem.TestCaseId == testCaseId)
            .Include(field => field.Requirement)
            .Select(col => _mapper.Map<RequirementDto>(col.Requirement))
            .ToListAsync(CancellationToken);
    }
}
