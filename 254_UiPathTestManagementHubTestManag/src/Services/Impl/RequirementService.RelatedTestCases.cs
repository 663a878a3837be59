/*
 * Extends the requirement service with operations around requirements and their test cases:
 * creating a requirement and returning it as a DTO, grouping custom field values by the object
 * they belong to, and publishing a request to generate test cases for a requirement. It also loads
 * all requirements, pages through the test case assignments of a project's requirements, and lists
 * the test case ids assigned to one requirement. The methods share the injected mapper, service
 * bus, operation context and the service's CancellationToken.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Orchestrator.Abstractions;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Platform.Abstractions;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.UserManagement.Abstractions;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public partial class RequirementService : BaseEntityWithIdService<
    TestManagementDbContext, RequirementEntity, RequirementDto>,
    IRequirementService,
    ICloneService<CloneRequirement>
{
    public async Task<RequirementDto?> CreateRequirementAsync(CreateRequirement createRequirement)
    {
        // The entity comes back from the base class's create helper and is then mapped; the DTO
        // return type is nullable.
        var entity = await CreateEntityAsync(createRequirement);
        return MapToDto(entity);
    }

    /// <summary>
    /// Fills the caller's dictionary instead of returning one, keyed by each value's ObjectId.
    /// Lists already in the map are appended to, so values accumulate across calls. Example: values
    /// v1 and v2 on object A and v3 on object B give A: [v1, v2] and B: [v3]. An empty id list
    /// matches nothing and leaves the map unchanged.
    /// </summary>
    private async Task GetCustomFieldValuesMapAsync(
        List<Guid> requirementsIds, Dictionary<Guid, List<CustomFieldValueEntity>> customFieldValuesMap)
    {
        IEnumerable<CustomFieldValueEntity>? allCustomFields = await GetQueryable<CustomFieldValueEntity>()
            .Where(c => requirementsIds.Contains(c.ObjectId)).ToListAsync(CancellationToken);

        if (allCustomFields != null && allCustomFields.Count() > 0)
        {
            foreach (var customField in allCustomFields)
            {
                if (customFieldValuesMap.ContainsKey(customField.ObjectId))
                {
                    var customFieldValues = customFieldValuesMap[customField.ObjectId];
                    customFieldValues.Add(customField);
                    customFieldValuesMap[customField.ObjectId] = customFieldValues;
                }
                else
                {
                    customFieldValuesMap.Add(customField.ObjectId, [customField]);
                }
            }
        }
        return;
    }

    public async Task GenerateTestCasesForRequirementAsync(Guid requirementId)
    {
        // The current operation's correlation id travels with the message, so its handling can be
        // tied back to this request.
        var generateTestCasesEvent = new GenerateTestCasesForRequirement
        {
            RequirementId = requirementId,
            CorrelationId = this._operationContextAccessor.OperationContext.CorrelationId
        };
        await _simpleServiceBus.Publish<GenerateTestCasesForRequirement>(generateTestCasesEvent);
    }

    public async Task<IEnumerable<RequirementDto>?> GetPaginatedCollectionAsync()
    {
        var mapper = _mapper;
        // Every row the base queryable returns is loaded before mapping; no skip or take is
        // applied.
        var fullCollection = await GetQueryable().ToListAsync(CancellationToken);
        var items = mapper.Map<IEnumerable<RequirementDto>>(fullCollection);
        return items;
    }

    public async Task<PagingModel<RequirementTestCaseAssignmentDto>> GetRelatedTestCasesAsync(RequirementTestCaseAssignmentsRequestModel request)
    {
        var allRequirements = GetQueryable<RequirementEntity>().
            Where(requirement => requirement.ProjectId == request.ProjectId);
        // The inner join keeps only assignments whose requirement is in the requested project, and
        // it yields the assignment rows themselves.
        var queryable = allRequirements.Join(GetQueryable<RequirementTestCaseAssignmentEntity>(),
            requirement => requirement.Id,
            assignment => assignment.RequirementId,
            (requirement, assignment) => assignment);

        // Sorting is applied only when OrderBy has text; otherwise the query reaches paging in the
        // order the database returns.
        if (!request.OrderBy.IsNullOrWhiteSpace())
        {
            queryable = queryable.Sort(request.OrderBy!);
        }

        // Skip and Top from the request are passed to the paging helper, which maps the page's
        // entities to DTOs with the shared mapper.
        return await PagingModel<RequirementTestCaseAssignmentDto>.PagingSkipTakeAsync(_mapper,
            queryable, request.Top, request.Skip, CancellationToken);
    }

    public async Task<IEnumerable<Guid>> GetRelatedTestCaseIdsAsync(Guid requirementId)
    {
        // Only the TestCaseId column is selected. A requirement with no assignments yields an
        // empty list.
        var result = await GetQueryable<RequirementTestCaseAssignmentEntity>().Where(elem =>
            elem.RequirementId == requirementId).Select(col => col.TestCaseId).ToListAsync(CancellationToken );
        return result;
    }
}
