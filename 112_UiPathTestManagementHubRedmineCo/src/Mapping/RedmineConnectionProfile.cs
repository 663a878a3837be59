/*
 * Registers AutoMapper maps that move Redmine connection data between the stored entity, its DTO,
 * the create and update commands, the hub's connector events and the RedmineConfiguration passed
 * to the Redmine API client. Members not named in a ForMember call are copied by matching names.
 */
using AutoMapper;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Redmine.Connector.Domain;
using UiPath.TestManagementHub.Redmine.Connector.Extensions;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Redmine.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.RedmineApi;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.Redmine.Connector.Mapping;

public class RedmineConnectionProfile : Profile
{
    public RedmineConnectionProfile()
    {
        CreateMap<RedmineConnectionEntity, RedmineConnectionDto>()
            .ForMember(dest => dest.DefectType, opts => opts.MapFrom(src => src.DefectType.ToDefectTypeObject()))
            .ForMember(dest => dest.RequirementType, opts => opts.MapFrom(src => src.RequirementType.ToRequirementTypesObject()));

        // ProjectId is ignored, so the new entity keeps its default value until the caller sets
        // it.
        CreateMap<CreateRedmineConnection, RedmineConnectionEntity>()
            .ForMember(dest => dest.ProjectId, opts => opts.Ignore());

        // The event's ProjectId becomes the command's TmProjectId.
        CreateMap<ConnectorCreated, CreateRedmineConnection>()
            .ForMember(dest => dest.TmProjectId, opts => opts.MapFrom(src => src.ProjectId));

        CreateMap<Capabilities, UpdateConnectorCapabilities>();
        CreateMap<RedmineConfigurationBase, RedmineConfiguration>()
            .ForMember(dest => dest.EncryptedPassword, opts => opts.MapFrom(src => src.Password));

        CreateMap<CreateOrUpdateRedmineConfiguration, RedmineConnectionEntity>()
            .ForMember(dest => dest.Password, opts => opts.Ignore())
            .ForMember(dest => dest.DefectType, opts => opts.MapFrom(src => src.DefectType.ToDefectTypeString()))
            .ForMember(dest => dest.RequirementType, opts => opts.MapFrom(src => src.RequirementType.ToRequirementTypesString()));

        CreateMap<RedmineConnectionEntity, RedmineConfiguration>()
            .ForMember(dest => dest.EncryptedPassword, opts => opts.MapFrom(src => src.Password));

        CreateMap<RedmineConnectionDto, RedmineConfiguration>()
            .ForMember(dest => dest.EncryptedPassword, opts => opts.MapFrom(src => src.Password));

        CreateMap<RedmineConnectionDto, RedminePollingConfigurationDto>();
    }
}
