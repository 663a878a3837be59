/*
 * Registers the AutoMapper conversions for ServiceNow test cases. It maps the stored entity to and
 * from its DTO, create and update commands into the entity, entities and commands into the
 * outbound connector events, and incoming test management events into commands. Where the names
 * differ, ForMember rules pair the connector's own Id with the test management id fields; all
 * other members map by matching names.
 */
namespace UiPath.TestManagementHub.ServiceNow.Connector.Mapping;

using AutoMapper;
using Domain;
using Abstractions.Commands;
using Abstractions.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

public class ServiceNowTestCaseProfile : Profile
{
    public ServiceNowTestCaseProfile()
    {
        CreateMap<ServiceNowTestCaseEntity, ServiceNowTestCaseDto>();

        CreateMap<ServiceNowTestCaseDto, ServiceNowTestCaseEntity>();

        CreateMap<CreateEntity, ServiceNowTestCaseEntity>();
        CreateMap<UpdateEntity, ServiceNowTestCaseEntity>();

        CreateMap<UpdateEntity, ConnectorTestCaseUpdated>();

        CreateMap<CreateEntity, ConnectorTestCaseCreated>()
            .ForMember(dst => dst.ProjectId, opts => opts.MapFrom(src => src.TmProjectId));

        CreateMap<ServiceNowTestCaseEntity, ConnectorTestCaseCreated>()
            .ForMember(dst => dst.ConnectorTestCaseId, opts => opts.MapFrom(src => src.Id));

        // The entity's own Id becomes ConnectorTestCaseId, and its TmEntityId fills the event's
        // Id.
        CreateMap<ServiceNowTestCaseEntity, ConnectorTestCaseUpdated>()
            .ForMember(dst => dst.ConnectorTestCaseId, opts => opts.MapFrom(src => src.Id))
            .ForMember(dst => dst.Id, opts => opts.MapFrom(src => src.TmEntityId));

        // Id is ignored, so mapping a connection onto an update event supplies only the project
        // and never writes the connection's Id into the event's Id.
        CreateMap<ServiceNowConnectionEntity, ConnectorTestCaseUpdated>()
            .ForMember(dst => dst.ProjectId, opts => opts.MapFrom(src => src.TmProjectId))
            .ForMember(dst => dst.Id, opts => opts.Ignore());

        CreateMap<IEnumerable<ServiceNowTestCaseEntity>, ConnectorTestCasesDeleted>()
            .ForMember(dst => dst.Ids, opts => opts.MapFrom(src => src.Select(req => req.TmTestCaseId)));

        CreateMap<ServiceNowTestCaseEntity, ConnectorTestCaseDeleted>()
            .ForMember(dst => dst.Id, opts => opts.MapFrom(src => src.TmTestCaseId))
            .ForMember(dst => dst.ConnectorTestCaseId, opts => opts.MapFrom(src => src.Id));

        // The ids swap sides: the event's ConnectorTestCaseId picks the connector entity to
        // update, and the event's own Id is stored as that entity's TmEntityId.
        CreateMap<TestCaseCreated, UpdateTmEntityId>()
            .ForMember(dst => dst.Id, opts => opts.MapFrom(src => src.ConnectorTestCaseId))
            .ForMember(dst => dst.TmEntityId, opts => opts.MapFrom(src => src.Id));
        CreateMap<UpdateTmEntityId, ServiceNowTestCaseEntity>();

        CreateMap<TestCaseDeleted, DeleteConnectorEntity>()
            .ForMember(dst => dst.Id, opts => opts.MapFrom(src => src.ConnectorTestCaseId.Value));

        CreateMap<TestCaseUpdated, UpdateAutomationDetails>()
           .ForMember(dst => dst.TmTestCaseId, opts => opts.MapFrom(src => src.Id));
    }
}
