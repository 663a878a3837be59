/*
 * Maps role create and update requests to the DTOs passed on, matching members by name.
 */
using AutoMapper;
using UiPath.Platform.Rbac.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Domain;

namespace UiPath.TestManagementHub.TestManagement.Mapping;

public class RolesProfile : Profile
{
    public RolesProfile()
    {
        CreateMap<CreateRoleRequest, RoleDto>();
        CreateMap<UpdateRoleRequest, UpdateRoleRequestDto>();
    }
}
