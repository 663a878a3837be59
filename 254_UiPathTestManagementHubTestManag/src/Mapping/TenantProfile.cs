/*
 * AutoMapper maps for tenants: request to create command, commands to entity, entity to DTO, and
 * DTO back to either command, all by matching member names.
 */
using AutoMapper;
using UiPath.TestManagementHub.TestManagement.Abstractions.Commands;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.WebApiCommon.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Mapping;

public class TenantProfile : Profile
{
    public TenantProfile()
    {
        CreateMap<TenantEntity, TenantDto>();
        CreateMap<CreateTenant, TenantEntity>();
        CreateMap<UpdateTenant, TenantEntity>();

        CreateMap<CreateTenantRequest, CreateTenant>();

        // Lets an existing TenantDto be turned back into create or update commands.
        CreateMap<TenantDto, CreateTenant>();
        CreateMap<TenantDto, UpdateTenant>();
    }
}
