/*
 * Registers the AutoMapper type maps between RBAC domain entities and their DTOs, which services
 * such as RolesService use through the injected IMapper. Entity-to-DTO maps come first, then
 * DTO-to-entity maps for roles and role permissions.
 */
using AutoMapper;
using UiPath.Platform.Rbac.DTOs;
using UiPath.Platform.Rbac.Domain;

namespace UiPath.Platform.Rbac.Services.Mapping
{
    /// <summary>
    /// Mapping profile for AutoMapper
    /// </summary>
    public class RbacMappingProfile : Profile
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public RbacMappingProfile()
        {
            // ********************************************************
            // From Resource to Dto
            // ********************************************************
            CreateMap<RoleEntity, RoleDto>();
            // RoleName is flattened from the Role navigation property; when Role is null the name
            // becomes an empty string rather than causing a null dereference.
            CreateMap<ResourceUserRoleEntity, ResourceUserRoleDto>()
                .ForMember(dt => dt.RoleName, opt =>
                    opt.MapFrom(src => src.Role != null ? src.Role.Name : string.Empty));
            // Uses the same null-guarded RoleName rule as the map above.
            CreateMap<ResourceUserRoleEntity, AllResourceUserRoleForUserResponseDto>()
                .ForMember(dt => dt.RoleName, opt =>
                    opt.MapFrom(src => src.Role != null ? src.Role.Name : string.Empty));
            CreateMap<ResourceUserRoleEntity, AllUsersResourceUserRoleResponseDto>()
                .ForMember(dt => dt.RoleName, opt =>
                    opt.MapFrom(src => src.Role != null ? src.Role.Name : string.Empty));
            CreateMap<ResourceUserRoleEntity, CreateResourceUserRoleResponseDto>()
                .ForMember(dt => dt.RoleName, opt =>
                    opt.MapFrom(src => src.Role != null ? src.Role.Name : string.Empty));
            // Has no ForMember, so each destination member is filled only from a same-named source
            // member, with no RoleName flattening.
            CreateMap<ResourceUserRoleEntity, CreateResourceUserRolesResponseDto >();
            CreateMap<CreateResourceUserRoleRequestDto, ResourceUserRoleEntity >();
            CreateMap<CreateResourceUserRolesRequestDto, ResourceUserRoleEntity>();
            CreateMap<RolePermissionEntity, RolePermissionDto>();

            // ********************************************************
            // From Dto to Resource
            // ********************************************************
            CreateMap<RoleDto, RoleEntity>();
            // Reverse of the RolePermissionEntity-to-DTO map, so permission records can map in
            // both directions.
            CreateMap<RolePermissionDto, RolePermissionEntity>();
        }
    }
}
