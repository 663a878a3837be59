/*
 * AutoMapper profile that converts between ServiceNow requirement entities, DTOs, connector
 * commands and requirement events. Maps without ForMember match members by name. The explicit
 * rules cover cases where an id means different things on each side: the connector's own Id versus
 * the test-management TmEntityId or TmRequirementId.
 */
using AutoMapper;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.Commands;
using UiPath.TestManagementHub.ServiceNow.Connector.Abstractions.DTOs;
using UiPath.TestManagementHub.ServiceNow.Connector.Domain;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.ServiceNow.Connector.Mapping;

public class ServiceNowRequirementProfile : Profile
{
    public ServiceNowRequirementProfile()
    {
        CreateMap<ServiceNowRequirementEntity, ServiceNowRequirementDto>();
        CreateMap<ServiceNowRequirementDto, ServiceNowRequirementEntity>();
        CreateMap<CreateEntity, ServiceNowRequirementEntity>();

        CreateMap<UpdateEntity, ServiceNowRequirementEntity>();
        CreateMap<UpdateEntity, ConnectorRequirementUpdated>();
        CreateMap<CreateEntity, ConnectorRequirementCreated>().ForMember(dst => dst.ProjectId, opts => opts.MapFrom(src => src.TmProjectId));
        CreateMap<ServiceNowRequirementEntity, ConnectorRequirementCreated>()
            .ForMember(dst => dst.ConnectorRequirementId, opts => opts.MapFrom(src => src.Id));
        // The event's Id is the test-management id from TmEntityId, while the entity's own Id goes
        // into ConnectorRequirementId.
        CreateMap<ServiceNowRequirementEntity, ConnectorRequirementUpdated>()
            .ForMember(dst => dst.ConnectorRequirementId, opts => opts.MapFrom(src => src.Id))
            .ForMember(dst => dst.Id, opts => opts.MapFrom(src => src.TmEntityId));

        // Only ProjectId comes from the connection. Id is ignored, so mapping onto an existing
        // event leaves its Id as it was.
        CreateMap<ServiceNowConnectionEntity, ConnectorRequirementUpdated>()
            .ForMember(dst => dst.ProjectId, opts => opts.MapFrom(src => src.TmProjectId))
            .ForMember(dst => dst.Id, opts => opts.Ignore());

        // Turns a whole batch into one event whose Ids hold each entity's TmRequirementId in
        // sequence order. An empty batch gives empty Ids.
        CreateMap<IEnumerable<ServiceNowRequirementEntity>, ConnectorRequirementsDeleted>()
            .ForMember(dst => dst.Ids, opts => opts.MapFrom(src => src.Select(req => req.TmRequirementId)));

        CreateMap<ServiceNowRequirementEntity, ConnectorRequirementDeleted>()
            .ForMember(dst => dst.Id, opts => opts.MapFrom(src => src.TmRequirementId))
            .ForMember(dst => dst.ConnectorRequirementId, opts => opts.MapFrom(src => src.Id));

        // Swaps the ids. An event with Id 7 and ConnectorRequirementId 3 yields a command with Id
        // 3 and TmEntityId 7.
        CreateMap<RequirementCreated, UpdateTmEntityId>()
            .ForMember(dst => dst.Id, opts => opts.MapFrom(src => src.ConnectorRequirementId))
            .ForMember(dst => dst.TmEntityId, opts => opts.MapFrom(src => src.Id));
        CreateMap<UpdateTmEntityId, ServiceNowRequirementEntity>();

        // Assumes ConnectorRequirementId has a value, since it is unwrapped with .Value.
        CreateMap<RequirementDeleted, DeleteConnectorEntity>()
            .ForMember(dst => dst.Id, opts => opts.MapFrom(src => src.ConnectorRequirementId!.Value));
        CreateMap<RequirementUnlinked, DeleteConnectorEntity>()
            .ForMember(dst => dst.Id, opts => opts.MapFrom(src => src.ConnectorRequirementId!.Value));
    }
}
