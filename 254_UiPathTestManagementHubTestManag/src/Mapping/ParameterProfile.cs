/*
 * Registers AutoMapper maps for parameters along the path from request DTO to command to
 * ParameterEntity, and from the entity back to ParameterDto. Every map copies members by matching
 * names, with no custom rules.
 */
using AutoMapper;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Domain;

namespace UiPath.TestManagementHub.TestManagement.Mapping;

public class ParameterProfile : Profile
{
    public ParameterProfile()
    {
        CreateMap<ParameterEntity, ParameterDto>();
        CreateMap<CreateParameterRequest, CreateParameter>();
        CreateMap<UpdateParameterRequest, UpdateParameter>();
        CreateMap<CreateParameter, ParameterEntity>();
        CreateMap<UpdateParameter, ParameterEntity>();
    }
}
