/*
 * Maps settings between entities, DTOs, commands and request models, keeping a value as JSON text
 * when stored and as a parsed JSON token otherwise.
 */
using AutoMapper;
using Newtonsoft.Json.Linq;

using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;
using UiPath.TestManagementHub.TestManagement.Domain;

namespace UiPath.TestManagementHub.TestManagement.Mapping;

public class SettingProfile : Profile
{
    public SettingProfile()
    {
        // Scope is Tenant when TenantId has a value and Global otherwise; stored text is parsed
        // into a token, so text that is not valid JSON throws here.
        CreateMap<SettingEntity, SettingDto>()
            .ForMember(
                dest => dest.Value,
                opt => opt.MapFrom(source => JToken.Parse(source.Value)))
            .ForMember(
                dest => dest.Scope,
                opt => opt.MapFrom(source => source.TenantId.HasValue ? SettingScope.Tenant : SettingScope.Global));

        // The token is written as compact JSON with no converters, so {"a": 1} becomes the text
        // {"a":1}.
        CreateMap<SetSetting, SettingEntity>()
            .ForMember(dest => dest.Value, opt => opt.MapFrom(source => source.Value.ToString(Newtonsoft.Json.Formatting.None, Array.Empty<Newtonsoft.Json.JsonConverter>())));

        CreateMap<SetSettingRequestModel, SetSetting>();

        // A same-type map lets AutoMapper copy one SettingDto into another.
        CreateMap<SettingDto, SettingDto>();
    }
}
