/*
 * Registers AutoMapper maps from the role and assignment entities to their DTOs, and one map from
 * the create request back to an entity. Properties with matching names copy by convention,
 * including the audit fields shared through BaseDto.
 */
using UiPath.Platform.Rbac.DTOs;
using UiPath.Platform.Rbac.Domain;
using AutoMapper;

namespace UiPath.Platform.Rbac.Service.Mapping
{
    /// <summary>
    /// Mapping profile used by AutoMapper to convert DTOs to domain entities and the opposite.
    /// </summary>
    public class RbacMappingProfile : Profile
    {
        /// <summary>
        /// Creates the mappings.
        /// </summary>
        public RbacMappingProfile()
        {
            CreateMap<RoleEntity, RoleDto>();
            // RoleName has no counterpart on the entity, so it is read from the Role navigation;
            // when Role is not loaded it becomes an empty string instead of throwing on null. The
            // next three maps repeat this rule.
            CreateMap<ResourceUserRoleEntity, ResourceUserRoleDto>()
                .ForMember(dt => dt.RoleName, opt => opt.MapFrom(src => src.Role != null ? src.Role.Name : System.String.Empty));
            CreateMap<ResourceUserRoleEntity, AllResourceUserRoleForUserResponseDto>()
                .ForMember(dt => dt.RoleName, opt => opt.MapFrom(src => src.Role != null ? src.Role.Name : System.String.Empty));
            CreateMap<ResourceUserRoleEntity, AllUsersResourceUserRoleResponseDto>()
                .ForMember(dt => dt.RoleName, opt => opt.MapFrom(src => src.Role != null ? src.Role.Name : System.String.Empty));
            CreateMap<ResourceUserRoleEntity, CreateResourceUserRoleResponseDto>()
                .ForMember(dt => dt.RoleName, opt => opt.MapFrom(src => src.Role != null ? src.Role.Name : System.String.Empty));
            // The request's RoleName has no entity property, so this map leaves RoleId and Role
            // unset.
            CreateMap<CreateResourceUserRoleRequestDto, ResourceUserRoleEntity>();
        }
    }
}
