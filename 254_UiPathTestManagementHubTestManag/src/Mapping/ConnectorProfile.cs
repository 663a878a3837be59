/*
 * Defines AutoMapper maps for connectors along two paths: API requests become commands, commands
 * become stored entities or events, and entities or plugins become DTOs for output. The entity
 * stores capabilities as four separate Sync flags, while commands and DTOs carry them grouped in a
 * Capabilities object. The create and read maps convert between those two shapes.
 */
using AutoMapper;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Connectors.ConnectorContract;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.TestManagement.Mapping;

public class ConnectorProfile : Profile
{
    public ConnectorProfile()
    {
        CreateMap<ConnectorEntity, ConnectorDto>()
            .ForMember(dest => dest.TypeAsString, opt => opt.MapFrom(dest => dest.Type))
            .ForMember(dest => dest.Capabilities, opt =>
            {
                // The lambda receives the source entity, and its four flags are copied into a new
                // Capabilities object for each mapped DTO.
                opt.MapFrom(_ => new Capabilities
                {
                    SyncRequirements = _.SyncRequirements,
                    SyncDefects = _.SyncDefects,
                    SyncTestCases = _.SyncTestCases,
                    SyncExecutions = _.SyncExecutions,
                });
            })
            .Ignore(dest => dest.Type);

        CreateMap<CreateConnectorRequest, CreateConnector>();

        // Flattens the command's nested Capabilities into the entity's four Sync columns.
        CreateMap<CreateConnector, ConnectorEntity>()
            .ForMember(dest => dest.SyncRequirements, opt => opt.MapFrom(dest => dest.Capabilities.SyncRequirements))
            .ForMember(dest => dest.SyncDefects, opt => opt.MapFrom(dest => dest.Capabilities.SyncDefects))
            .ForMember(dest => dest.SyncTestCases, opt => opt.MapFrom(dest => dest.Capabilities.SyncTestCases))
            .ForMember(dest => dest.SyncExecutions, opt => opt.MapFrom(dest => dest.Capabilities.SyncExecutions));

        CreateMap<UpdateConnectorRequest, UpdateConnector>();

        // Id is excluded so that mapping an update onto a loaded entity does not overwrite its
        // key.
        CreateMap<UpdateConnector, ConnectorEntity>()
            .Ignore(obj => obj.Id);

        // Events are built from the commands by matching member names.
        CreateMap<CreateConnector, ConnectorCreated>();
        CreateMap<UpdateConnector, ConnectorUpdated>();
        CreateMap<DeleteConnector, ConnectorDeleted>();

        CreateMap<ConnectorPlugin, ConnectorTypeDto>()
            .ForMember(dest => dest.Capabilities, opt =>
            {
                // Type listings carry the plugin's default capabilities, not values stored for any
                // connector.
                opt.MapFrom(dest => dest.GetDefaultCapabilities());
            });

        CreateMap<UpdateConnectorCapabilities, ConnectorEntity>();
        CreateMap<UpdateConnectorCapabilities, ConnectorCapabilitiesUpdated>();
    }
}
