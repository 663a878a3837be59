/*
 * Registers AutoMapper maps that carry requirement data between API requests, commands, stored
 * entities, outgoing events, DTOs and connector events. A request becomes a command, the command
 * becomes a RequirementEntity and a matching event, and entities are mapped back to DTOs for reads
 * and exports. Members are matched by name except where a rule is set below.
 */
using AutoMapper;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Events;
using UiPath.TestManagementHub.TestManagement.Abstractions.BackgroundTasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;
using UiPath.TestManagementHub.TestManagement.Domain;

namespace UiPath.TestManagementHub.TestManagement.Mapping;

public class RequirementProfile : Profile
{
    public RequirementProfile()
    {
        CreateMap<RequirementEntity, RequirementDto>();

        // These three maps together cover cloning: the wrapper request to the wrapper command, the
        // request payload to the command payload, and that payload to a Requirement.
        CreateMap<CloneRequest<CloneRequirementRequest>, CloneCommand<CloneRequirement>>();
        CreateMap<CloneRequirementRequest, CloneRequirement>();
        CreateMap<CloneRequirement, Requirement>();

        // Labels are flattened to their names, so an entity with labels "A" and "B" exports as the
        // list ["A", "B"].
        CreateMap<RequirementEntity, RequirementExportDto>()
            .ForMember(dest => dest.ObjectLabels,
                opt => opt.MapFrom(src => src.ObjectLabels.Select(x => x.Name).ToList()));
        
        CreateMap<RequirementEntity, RequirementUpdated>();
        
        CreateMap<RequirementEntity, RequirementByTestExecutionDto>();
        
        //Commands
        CreateMap<CreateRequirement, RequirementEntity>();
        CreateMap<CreateRequirement, RequirementCreated>();
        CreateMap<CreateRequirementRequest, CreateRequirement>();
        
        CreateMap<UnlinkRequirement, RequirementUnlinked>();
        // Every destination member is ignored, so mapping onto an existing entity leaves all of
        // its values unchanged.
        CreateMap<UnlinkRequirement, RequirementEntity>()
            .ForAllMembers(opt => opt.Ignore());
        
        CreateMap<UpdateRequirement, RequirementEntity>();
        // API updates always get AllowExternalEntity false and connector updates below always get
        // true, so the caller can never choose the value.
        CreateMap<UpdateRequirementRequest, UpdateRequirement>()
            .ForMember(dest => dest.AllowExternalEntity, opt => opt.MapFrom(_ => false));
        CreateMap<UpdateRequirement, RequirementUpdated>();
        
        CreateMap<RequirementEntity, RequirementDeleted>();

        CreateMap<UnlinkConnectorRequirementRequest, UnlinkRequirement>();
        
        CreateMap<AssignTestCasesToRequirementRequest, AssignTestCasesToRequirement>();
        
        // The event's Id takes the requirement's id, because the source names it RequirementId.
        CreateMap<AssignTestCasesToRequirement, AssignedTestCasesToRequirement>()
            .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.RequirementId));
        
        CreateMap<ConnectorRequirementCreated, CreateRequirement>();
        CreateMap<ConnectorRequirementUpdated, UpdateRequirement>()
            .ForMember(dest => dest.AllowExternalEntity, opt => opt.MapFrom(_ => true));
        // A connector update can also become a create command, alongside the update mapping above.
        CreateMap<ConnectorRequirementUpdated, CreateRequirement>();
        CreateMap<ConnectorRequirementDeleted, UnlinkRequirement>();
        
        CreateMap<UnAssignTestCasesFromRequirementRequest, UnAssignTestCasesFromRequirement>();
        
        // Builds one event from a batch of assignment rows: test case ids keep input order, and
        // RequirementId comes from the first row only; an empty batch gives an empty list and the
        // default RequirementId.
        CreateMap<IEnumerable<RequirementTestCaseAssignmentEntity>, TestCasesUnassignedFromRequirement>()
            .ForMember(dest => dest.TestCasesUnassigned, opt =>
                opt.MapFrom(src => src.Select(x => x.TestCaseId).ToList()))
            .ForMember(dest => dest.RequirementId, opt =>
                opt.MapFrom(src => src.Select(x => x.RequirementId).FirstOrDefault()));


        // The patch document and its operations are mapped from the DTO type to the entity type,
        // so a patch written against RequirementDto can be turned into one for RequirementEntity.
        CreateMap<Microsoft.AspNetCore.JsonPatch.JsonPatchDocument<RequirementDto>,
                Microsoft.AspNetCore.JsonPatch.JsonPatchDocument<RequirementEntity>>();

        CreateMap<Microsoft.AspNetCore.JsonPatch.Operations.Operation<RequirementDto>,
                Microsoft.AspNetCore.JsonPatch.Operations.Operation<RequirementEntity>>();
        
        CreateMap<TrackModification, RequirementEntity>();
        
        CreateMap<RequirementTestCaseAssignmentEntity, RequirementTestCaseAssignmentDto>();
    }
}
