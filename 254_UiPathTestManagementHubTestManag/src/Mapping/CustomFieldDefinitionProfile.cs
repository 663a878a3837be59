/*
 * Maps custom field definitions between API requests, commands, stored entities and DTOs, with
 * every map relying on matching member names.
 */
using AutoMapper;
using Microsoft.AspNetCore.JsonPatch;
using Microsoft.AspNetCore.JsonPatch.Operations;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Mapping;

public class CustomFieldDefinitionProfile : Profile
{
    public CustomFieldDefinitionProfile()
    {
        CreateMap<CustomFieldDefinitionEntity, CustomFieldDefinitionDto>();

        CreateMap<CreateCustomFieldDefinitionRequest, CreateCustomFieldDefinition>();

        CreateMap<CreateCustomFieldDefinition, CustomFieldDefinitionEntity>();

        CreateMap<UpdateCustomFieldDefinitionRequest, UpdateCustomFieldDefinition>();

        CreateMap<UpdateCustomFieldDefinition, CustomFieldDefinitionEntity>();

        // Lets a JSON Patch written against the DTO be converted to one aimed at the entity. The
        // Operation map below is needed so that each operation in the document's list can be
        // converted too.
        CreateMap<JsonPatchDocument<CustomFieldDefinitionDto>, JsonPatchDocument<CustomFieldDefinitionEntity>>();

        CreateMap<Operation<CustomFieldDefinitionDto>, Operation<CustomFieldDefinitionEntity>>();
    }
}
