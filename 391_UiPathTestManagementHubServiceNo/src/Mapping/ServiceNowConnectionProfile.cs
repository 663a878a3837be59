/*
 * Registers AutoMapper type maps for ServiceNow connections. Create commands and configuration
 * updates become connection entities, entities become DTOs, ConnectorCreated events become create
 * commands, and connector capabilities become capability update commands.
 */
namespace UiPath.TestManagementHub.ServiceNow.Connector.Mapping
{
    using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;
    using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;
    using UiPath.TestManagementHub.ServiceNow.Connector.Domain;
    using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
    using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

    using AutoMapper;

    public class ServiceNowConnectionProfile : Profile
    {
        public ServiceNowConnectionProfile()
        {
            CreateMap<CreateServiceNowConnection, ServiceNowConnectionEntity>();
            CreateMap<ServiceNowConnectionEntity, ServiceNowConnectionDto>();
            // The event's ProjectId and the command's TmProjectId have different names. Without
            // this explicit member map, AutoMapper's convention matching would leave TmProjectId
            // unset.
            CreateMap<ConnectorCreated, CreateServiceNowConnection>()
                .ForMember(dest => dest.TmProjectId, opts => opts.MapFrom(src => src.ProjectId));
            CreateMap<Connectors.ConnectorContract.Capabilities, UpdateConnectorCapabilities>();
            CreateMap<UpdateServiceNowConfiguration, ServiceNowConnectionEntity>();
        }
    }
}
