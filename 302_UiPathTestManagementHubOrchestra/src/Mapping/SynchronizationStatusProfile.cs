/*
 * Maps create and update synchronization status commands to tenant status entities, and those
 * entities to DTOs, all by matching member names with no per-member rules.
 */
using AutoMapper;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Commands;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Domain;

namespace UiPath.TestManagementHub.Orchestrator.Mapping;

public class SynchronizationStatusProfile : Profile
{
    public SynchronizationStatusProfile()
    {
        CreateMap<CreateSynchronizationStatus, TenantSynchronizationStatusEntity>();
        CreateMap<TenantSynchronizationStatusEntity, TenantSynchronizationStatusDto>();
        CreateMap<CreateSynchronizationStatus, TenantSynchronizationStatusEntity>();
        // Update commands target the same entity type as create commands.
        CreateMap<UpdateSynchronizationStatus, TenantSynchronizationStatusEntity>();
    }
}
