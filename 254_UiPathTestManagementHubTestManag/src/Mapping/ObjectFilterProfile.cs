/*
 * Registers AutoMapper maps for object filters. The filter expression is kept as a string on
 * ObjectFilterEntity and as a parsed JSON token on ObjectFilterDto. A create request becomes an
 * AssignObjectFilter, which can become an UpdateObjectFilter and then an entity. Every other
 * member is copied by matching name.
 */
using AutoMapper;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Domain;

namespace UiPath.TestManagementHub.TestManagement.Mapping;

public class ObjectFilterProfile : Profile
{
    public ObjectFilterProfile()
    {
        CreateMap<ObjectFilterEntity, ObjectFilterDto>()
            .ForMember(dest => dest.FilterExpression, opt => opt.MapFrom(source => JToken.Parse(source.FilterExpression)));
        CreateMap<AssignObjectFilter, ObjectFilterEntity>()
            .ForMember(dest => dest.FilterExpression, opt => opt.MapFrom(source => source.FilterExpression.ToString()));
        CreateMap<ObjectFilterEntity, AssignObjectFilter>()
            .ForMember(dest => dest.FilterExpression, opt => opt.MapFrom(source => source.FilterExpression.ToString()));
        CreateMap<CreateObjectFilterRequest, AssignObjectFilter>();
        CreateMap<AssignObjectFilter, UpdateObjectFilter>();
        CreateMap<UpdateObjectFilter, ObjectFilterEntity>()
            .ForMember(dest => dest.FilterExpression, opt => opt.MapFrom(source => source.FilterExpression.ToString()));
        CreateMap<ObjectFilterEntity, DeleteObjectFilter>();
    }
}
