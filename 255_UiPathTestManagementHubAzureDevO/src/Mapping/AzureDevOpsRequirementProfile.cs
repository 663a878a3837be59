/*
 * Registers AutoMapper mappings that turn Azure DevOps requirement commands, entities and DTOs
 * into connector requirement events, and hub requirement events into connector commands. Create
 * and update commands map both onto the stored entity and onto created or updated events. Entities
 * also feed the created, updated and deleted events. Hub-side RequirementCreated becomes an
 * UpdateTmEntityId command, which then maps onto the entity. RequirementDeleted and
 * RequirementUnlinked both become DeleteConnectorEntity.
 */
using AutoMapper;
using UiPath.TestManagementHub.AzureDevOps.Connector.Domain;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.Commands;
using UiPath.TestManagementHub.AzureDevOps.Connector.Payloads.DTOs;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.AzureDevOps.Connector.Mapping;

public class AzureDevOpsRequirementProfile : Profile
{
    public AzureDevOpsRequirementProfile()
    {
        CreateMap<AzureDevOpsRequirementEntity, AzureDevOpsRequirementDto>();

        CreateMap<CreateAzureDevOpsEntity, AzureDevOpsRequirementEntity>();
        CreateMap<UpdateAzureDevOpsEntity, AzureDevOpsRequirementEntity>();
        
        // Members not named here are mapped by AutoMapper's matching-name convention.
        CreateMap<UpdateAzureDevOpsEntity, ConnectorRequirementUpdated>()
            .ForMember(dst => dst.ForeignReference, opts => opts.MapFrom(src => src.AzureDevOpsDisplayUrl));
        
        CreateMap<CreateAzureDevOpsEntity, ConnectorRequirementCreated>()
            .ForMember(dst => dst.ProjectId, opts => opts.MapFrom(src => src.TmProjectId))
            .ForMember(dst => dst.ForeignReference, opts => opts.MapFrom(src => src.AzureDevOpsDisplayUrl));
        
        CreateMap<AzureDevOpsRequirementEntity, ConnectorRequirementCreated>()
            .ForMember(dst => dst.ConnectorRequirementId, opts => opts.MapFrom(src => src.Id));
        
        // The event's Id is the hub-side TmEntityId, while the entity's own Id goes to
        // ConnectorRequirementId.
        CreateMap<AzureDevOpsRequirementEntity, ConnectorRequirementUpdated>()
            .ForMember(dst => dst.ConnectorRequirementId, opts => opts.MapFrom(src => src.Id))
            .ForMember(dst => dst.Id, opts => opts.MapFrom(src => src.TmEntityId));
        
        CreateMap<AzureDevOpsConnectionEntity, ConnectorRequirementUpdated>()
            .ForMember(dst => dst.ProjectId, opts => opts.MapFrom(src => src.TmProjectId))
            .ForMember(dst => dst.Id, opts => opts.Ignore());
        
        CreateMap<IEnumerable<AzureDevOpsRequirementEntity>, ConnectorRequirementsDeleted>()
            .ForMember(dst => dst.Ids, opts => opts.MapFrom(src => src.Select(req => req.TmRequirementId)));

        CreateMap<AzureDevOpsRequirementEntity, ConnectorRequirementDeleted>()
            .ForMember(dst => dst.Id, opts => opts.MapFrom(src => src.TmRequirementId))
            .ForMember(dst => dst.ConnectorRequirementId, opts => opts.MapFrom(src => src.Id));

        // Swaps the identifiers: the event's ConnectorRequirementId becomes the command's Id, and
        // the event's Id becomes TmEntityId.
        CreateMap<RequirementCreated, UpdateTmEntityId>()
            .ForMember(dst => dst.Id, opts => opts.MapFrom(src => src.ConnectorRequirementId))
            .ForMember(dst => dst.TmEntityId, opts => opts.MapFrom(src => src.Id));

        CreateMap<UpdateTmEntityId, AzureDevOpsRequirementEntity>();

        CreateMap<RequirementDeleted, DeleteConnectorEntity>()
            .ForMember(dst => dst.Id, opts => opts.MapFrom(src => src.ConnectorRequirementId.Value));
        
        CreateMap<RequirementUnlinked, DeleteConnectorEntity>()
            .ForMember(dst => dst.Id, opts => opts.MapFrom(src => src.ConnectorRequirementId.Value));
        
        CreateMap<AzureDevOpsRequirementDto, AzureDevOpsRequirementEntity>();
    }
}
