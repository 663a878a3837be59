/*
 * Maps RBAC all-users role responses to tenant permission DTOs, with ResourceId filling TenantId
 * and other members matched by name.
 */
using AutoMapper;
using UiPath.Platform.Rbac.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Mapping;

public class TenantPermissionProfile : Profile
{
    public TenantPermissionProfile()
    {
        CreateMap<AllUsersResourceUserRoleResponseDto, TenantPermissionDto>()
            .ForMember(dt => dt.TenantId, opt => opt.MapFrom(src => src.ResourceId));
    }
}
