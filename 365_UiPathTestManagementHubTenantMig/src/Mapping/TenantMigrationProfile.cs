/*
 * Registers AutoMapper maps that turn a CreateTenantMigration command into a TenantMigrationEntity
 * and a stored entity into a TenantMigrationDto, matching members by name.
 */
using AutoMapper;
using UiPath.TestManagementHub.TenantMigration.Abstractions.Commands;
using UiPath.TestManagementHub.TenantMigration.Abstractions.DTOs;
using UiPath.TestManagementHub.TenantMigration.Domain;

namespace UiPath.TestManagementHub.TenantMigration.Mapping;

public class TenantMigrationProfile : Profile
{
    public TenantMigrationProfile()
    {
        CreateMap<CreateTenantMigration, TenantMigrationEntity>();

        CreateMap<TenantMigrationEntity, TenantMigrationDto>();
    }
}
