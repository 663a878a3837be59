/*
 * Registers the AutoMapper maps for the connection flow: command to entity, entity to DTO,
 * creation event to command, capabilities to their update command, and configuration updates onto
 * an entity.
 */
using AutoMapper;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.Connectors.ConnectorContract.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.WebHook.Connector.Abstractions.DTOs;
using UiPath.TestManagementHub.WebHook.Connector.Domain;

namespace UiPath.TestManagementHub.WebHook.Connector.Mapping
{
    public class WebHookConnectionProfile : Profile
    {
        public WebHookConnectionProfile()
        {
            CreateMap<CreateWebHookConnection, WebHookConnectionEntity>();
            CreateMap<WebHookConnectionEntity, WebHookConnectionDto>();
            // Only ProjectId needs an explicit rule because its name differs from TmProjectId; the
            // other members map by matching names.
            CreateMap<ConnectorCreated, CreateWebHookConnection>()
                .ForMember(dest => dest.TmProjectId, opts => opts.MapFrom(src => src.ProjectId));

            CreateMap<Capabilities, UpdateConnectorCapabilities>();
            // The entity stores booleans, so the YesNoChoice values become Yes → true and any
            // other value → false.
            CreateMap<UpdateWebHookConfiguration, WebHookConnectionEntity>()
                .ForMember(dest => dest.AllowInsecureSsl, opts => opts.MapFrom(src => src.AllowInsecureSsl == YesNoChoice.Yes))
                .ForMember(dest => dest.SupportsDefectStats, opts => opts.MapFrom(src => src.SupportsDefectStats == YesNoChoice.Yes));
        }
    }
}
