/*
 * Registers the AutoMapper maps for tenant decommissioning. Job create and update commands map
 * onto the job entity, the entity maps to its DTO, and the DTO maps back to a create command. The
 * log create command maps to the log entity and then to its DTO, and a job DTO maps to the
 * TenantDecommissionFinished event. Members pair by name, so a property renamed on only one side
 * no longer maps by convention.
 */
using AutoMapper;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.Commands;
using UiPath.TestManagementHub.TenantDecommission.Abstractions.DTO;
using UiPath.TestManagementHub.TenantDecommission.Domain;
using UiPath.TestManagementHub.TestManagement.Abstractions.Events;

namespace UiPath.TestManagementHub.TenantDecommission.Mappings;

public class TenantDecommissionProfile : Profile
{
    public TenantDecommissionProfile()
    {
        CreateMap<CreateTenantDecommissionJob, TenantDecommissionJobEntity>();
        CreateMap<UpdateTenantDecommissionJob, TenantDecommissionJobEntity>();

        CreateMap<TenantDecommissionJobEntity, TenantDecommissionJobDto>();
        CreateMap<TenantDecommissionJobDto, CreateTenantDecommissionJob>();

        CreateMap<CreateTenantDecommissionLog, TenantDecommissionLogEntity>();
        CreateMap<TenantDecommissionLogEntity, TenantDecommissionLogDto>();
        CreateMap<TenantDecommissionJobDto, TenantDecommissionFinished>();
    }
}
