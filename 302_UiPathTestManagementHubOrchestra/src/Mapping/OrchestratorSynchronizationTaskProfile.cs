/*
 * Registers name-matched AutoMapper maps from synchronization task entities to their DTO, and from
 * create and update commands to the entity, with no per-member rules.
 */
using AutoMapper;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Domain;

namespace UiPath.TestManagementHub.Orchestrator.Mapping;

public class OrchestratorSynchronizationTaskProfile : Profile
{
    public OrchestratorSynchronizationTaskProfile()
    {
        // This is the read path from entity to DTO, and the next two lines cover the write path.
        CreateMap<OrchestratorSynchronizationTaskEntity, OrchestratorSynchronizationTaskDto>();
        CreateMap<CreateOrchestratorSynchronizationTask, OrchestratorSynchronizationTaskEntity>();
        CreateMap<UpdateOrchestratorSynchronizationTask, OrchestratorSynchronizationTaskEntity>();
    }
}
