/*
 * Maps tenant decommission and restore requests to their commands, and tenant updates onto the
 * tenant entity. Create audit data maps both ways with the entity and the DTO. Update audit data
 * only flows from the DTO into the command and from there onto the entity.
 */
using AutoMapper;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Domain;

namespace UiPath.TestManagementHub.TestManagement.Mapping;

public class TenantDecommissionProfile : Profile
{
    public TenantDecommissionProfile()
    {
        CreateMap<TenantDecommissionRequestDto, DecommissionTenant>();

        CreateMap<TenantDecommissionAuditEntity, CreateTenantDecommissionAudit>();
        CreateMap<CreateTenantDecommissionAudit, TenantDecommissionAuditEntity>();
        CreateMap<UpdateTenantDecommissionAudit, TenantDecommissionAuditEntity>();

        CreateMap<TenantDecommissionAuditDto, CreateTenantDecommissionAudit>();
        CreateMap<TenantDecommissionAuditDto, UpdateTenantDecommissionAudit>();
        CreateMap<CreateTenantDecommissionAudit, TenantDecommissionAuditDto>();
        
        CreateMap<TenantRestoreRequestDto, RestoreTenant>();
        
        // Tenant
        CreateMap<UpdateTenant, TenantEntity>();

        CreateMap<TenantDecommissionAuditEntity, TenantDecommissionAuditDto>();
    }
}
