/*
 * Registers the AutoMapper maps used in the connection flow: a ConnectorCreated event becomes a
 * CreateAzureDevOpsConnection command, that command becomes the stored connection entity, and the
 * entity becomes its DTO. Capabilities map to UpdateConnectorCapabilities, and a configuration
 * update maps onto the entity. Members are matched by name.
 */
using AutoMapper;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.AzureDevOps.Connector.Domain;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
namespace UiPath.TestManagementHub.AzureDevOps.Connector.Mapping
{
    public class AzureDevOpsConnectionProfile : Profile
    {
        public AzureDevOpsConnectionProfile()
        {
            CreateMap<CreateAzureDevOpsConnection, AzureDevOpsConnectionEntity>();

            CreateMap<AzureDevOpsConnectionEntity, AzureDevOpsConnectionDto>();

            // The event carries ProjectId while the command names it TmProjectId, so name matching
            // alone would not fill TmProjectId.
            CreateMap<ConnectorCreated, CreateAzureDevOpsConnection>()
                .ForMember(dest => dest.TmProjectId, opts => opts.MapFrom(src => src.ProjectId));

            CreateMap<Capabilities, UpdateConnectorCapabilities>();

            CreateMap<UpdateAzureDevOpsConfiguration, AzureDevOpsConnectionEntity>();
        }
    }
}
