/*
 * Lists, reads, creates, updates, patches and deletes custom field definitions through the generic
 * entity service base class, which returns entities that are mapped to DTOs here. The overridden
 * hooks that run before create, update and patch add one rule: a definition's name must be unique
 * within its project and object type. Update and patch check that rule only when the name actually
 * changes. Listing is always scoped to one project, can be narrowed by object type and name
 * prefix, and is optionally sorted before paging.
 */
using Microsoft.AspNetCore.JsonPatch;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;
using static UiPath.TestManagementHub.Common.Validators.ErrorCodes;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

[UnitOfWork]
public sealed class CustomFieldDefinitionService : BaseEntityWithIdService<TestManagementDbContext, CustomFieldDefinitionEntity, CustomFieldDefinitionDto>, ICustomFieldDefinitionService
{
    private readonly ICustomFieldDefinitionValidationService _validationService;

    public CustomFieldDefinitionService(IDbContextProvider<TestManagementDbContext> dbContextProvider, ICustomFieldDefinitionValidationService validationService, IServiceUtilities<CustomFieldDefinitionService> serviceUtilities)
        : base(dbContextProvider, serviceUtilities)
    {
        _validationService = validationService;
    }

    /// <summary>
    /// Error code the base class uses when a definition id cannot be found.
    /// </summary>
    protected override string ErrorMessageNotFound => NotFound_CustomFieldDefinition;

    public Task<CustomFieldDefinitionDto> GetByIdAsync(Guid id) => GetEntityAsDtoByIdAsync(id);

    protected override async Task OnBeforeCreate(CustomFieldDefinitionEntity entity, ICommand command)
    {
        // The entity is not stored yet, so uniqueness is checked against the project, object type
        // and name taken from the command.
        var create = command as CreateCustomFieldDefinition;
        await _validationService.NameShouldBeUniqueAsync(create.ProjectId, create.ObjectType, create.Name);
    }

    public async Task<CustomFieldDefinitionDto> CreateAsync(CreateCustomFieldDefinition create)
    {
        var entity = await CreateEntityAsync(create);
        return MapToDto(entity);
    }

    public Task DeleteAsync(Guid id) => DeleteEntityAsync(null, id);

    protected override async Task OnBeforeUpdateAndMap(CustomFieldDefinitionEntity entity, ICommand command)
    {
        var update = command as UpdateCustomFieldDefinition;
        // Skipping the check for an unchanged name stops a definition from colliding with itself;
        // project and object type come from the stored entity, not the request.
        if (update.Name != entity.Name)
        {
            await _validationService.NameShouldBeUniqueAsync(entity.ProjectId, entity.ObjectType, update.Name);
        }
    }

    public async Task<CustomFieldDefinitionDto> UpdateAsync(UpdateCustomFieldDefinition update)
    {
        var entity = await UpdateEntityAsync(update, update.Id);
        return MapToDto(entity);
    }
    
    protected override async Task OnBeforePatchAndMap(CustomFieldDefinitionEntity entity, ICommand command, JsonPatchDocument<CustomFieldDefinitionEntity> patch)
    {
        // The check runs only when the patch sets Name to a value different from the current one;
        // patches that leave Name alone skip it.
        if (patch.TryGetPatchedValue(c => c.Name, out string name) && name != entity.Name)
        {
            await _validationService.NameShouldBeUniqueAsync(entity.ProjectId, entity.ObjectType, name);
        }
    }
    
    public async Task<CustomFieldDefinitionDto> PatchAsync(Patch<CustomFieldDefinitionDto> patch)
    {
        // The client's patch targets the DTO, so it is translated into a patch on the entity
        // before being applied.
        var entityPatcher = Map<JsonPatchDocument<CustomFieldDefinitionEntity>>(patch.PatchDocument);
        var entity = await PatchEntityAsync(patch, entityPatcher, patch.Id);
        return MapToDto(entity);
    }


    public async Task<PagingModel<CustomFieldDefinitionDto>> GetAsync(CustomFieldDefinitionRequestModel request)
    {
        var customFieldDefinitions = GetQueryable()
            .Where(c => c.ProjectId == request.ProjectId);

        if (request.ObjectType.HasValue)
            customFieldDefinitions = customFieldDefinitions.Where(c => c.ObjectType == request.ObjectType.Value);
        
        // A null search or one under three characters is ignored, so "ab" filters nothing while
        // "abc" keeps only names starting with "abc".
        if (request.Search?.Length >= 3)
            customFieldDefinitions = customFieldDefinitions.Where(c => c.Name.StartsWith(request.Search));

        // Without OrderBy no explicit sort is applied.
        if (!string.IsNullOrWhiteSpace(request.OrderBy))
        {
            customFieldDefinitions = SortingModel.Sort(customFieldDefinitions, request.OrderBy);
        }
        
        // Top and Skip page the filtered query, and the mapper turns each entity into a DTO.
        return await PagingModel<CustomFieldDefinitionDto>.PagingSkipTakeAsync(_mapper, customFieldDefinitions, request.Top, request.Skip, CancellationToken);
    }
}
