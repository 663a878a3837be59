/*
 * Converts qTest API allowed-value entries into connector field type DTOs, taking Value as Id and
 * Label as Name.
 */
using AutoMapper;
using UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Qtest.Connector.Mappings;

public class QtestFieldTypeProfile : Profile
{
    public QtestFieldTypeProfile()
    {
        CreateMap<FieldAllowedValueDto, QtestFieldTypeDto>()
            .ForMember(dest => dest.Id, opts => opts.MapFrom(src => src.Value))
            .ForMember(dest => dest.Name, opts => opts.MapFrom(src => src.Label));
    }
}
