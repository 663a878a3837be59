/*
 * Maps an RBAC user-role entry for a resource onto ProjectPermissionDto, using the resource id as
 * the project id.
 */
using AutoMapper;
using UiPath.Platform.Rbac.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Mapping;

public class ProjectPermissionProfile : Profile
{
    public ProjectPermissionProfile()
    {
        CreateMap<AllUsersResourceUserRoleResponseDto, ProjectPermissionDto>()
            .ForMember(dt => dt.ProjectId, opt => opt.MapFrom(src => src.ResourceId))
            .ForMember(dt => dt.IsOwner,
                opt => opt.MapFrom(src => src.RoleName.Equals("Project Owner")));
    }
}
