/*
 * Maps reconciliation entities to DTOs and maps start, initialization and border-update commands
 * to entities, guarding Version on the entity-to-DTO and border-update maps.
 */
using AutoMapper;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Domain;

namespace UiPath.TestManagementHub.Orchestrator.Mapping;

public class ReconciliationProfile : Profile
{
    public ReconciliationProfile()
    {
        CreateMap<ReconciliationEntity, ReconciliationDto>()
            .ForMember(dest => dest.Version, opt => opt.Condition(source => source.Version != null));

        CreateMap<UpdateReconciliationBorder, ReconciliationEntity>()
            .ForMember(dest => dest.Version, opt => opt.Condition(source => source.Version != null));
        CreateMap<UpdateReconciliationInitialized, ReconciliationEntity>();
        CreateMap<StartReconciliationCommand, ReconciliationEntity>();
    }
}
