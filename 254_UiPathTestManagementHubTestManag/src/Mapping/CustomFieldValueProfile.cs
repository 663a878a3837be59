/*
 * Maps custom field values from requests to commands to entities, and from entities to DTOs, with
 * every map relying on matching member names.
 */
using AutoMapper;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Mapping;

public sealed class CustomFieldValueProfile : Profile
{
    public CustomFieldValueProfile()
    {
        CreateMap<CustomFieldValueEntity, CustomFieldValueDto>();

        CreateMap<CreateCustomFieldValueRequest, CreateCustomFieldValue>();

        CreateMap<CreateCustomFieldValue, CustomFieldValueEntity>();

        CreateMap<UpdateCustomFieldValueRequest, UpdateCustomFieldValue>();

        CreateMap<UpdateCustomFieldValue, CustomFieldValueEntity>();
        
        CreateMap<UpdateCustomFieldValueByNameAndObjectIdRequest, UpdateCustomFieldValueByNameAndObjectId>();
        
        // Converts the by-name-and-object-id update into the plain update command, so it can go on
        // through the UpdateCustomFieldValue to entity map.
        CreateMap<UpdateCustomFieldValueByNameAndObjectId, UpdateCustomFieldValue>();
    }
}
