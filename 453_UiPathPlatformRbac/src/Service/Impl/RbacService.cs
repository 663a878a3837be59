/*
 * Manages role assignments that tie a user or group to a resource of a given type within a tenant,
 * and answers access checks against them. Role names from the DTOs are resolved to ids through the
 * roles service, which throws when a name is unknown, before rows are queried, added, changed or
 * removed. Group-based access comes from GetUserGroupIds, which gathers the group ids holding
 * assignments and asks the identity service which of them contain the user. Each write method
 * commits through SaveChangesAsync on the shared context.
 */
using AutoMapper;
using Microsoft.EntityFrameworkCore;
using UiPath.Platform.Rbac.DTOs;
using UiPath.Platform.Rbac.Domain;
using UiPath.Platform.Rbac.Persistance;
using UiPath.Platform.Rbac.Exceptions;
using UiPath.Platform.Rbac.Enums;

namespace UiPath.Platform.Rbac.Service.Impl
{
    public class RbacService : RbacBaseEntityService<ResourceUserRoleEntity, ResourceUserRoleDto>, IRbacService
    {
        private readonly IRbacIdentityService _identityService;
        private readonly IRolesService _rolesService;

        public RbacService(
            IRbacContext rbacContext, 
            RbacDbContext dbContext, 
            IMapper mapper,
            IRbacIdentityService identityService,
            IRolesService rolesService) : base(rbacContext, dbContext, mapper)
        {
            _identityService = identityService;
            _rolesService = rolesService;
        }

        public async Task BulkDeleteUserRoleFromResourceAsync(IEnumerable<DeleteResourceUserRoleDto> deleteResourceUserRolesDtoEnu)
        {
            // Deletes run one at a time, each with its own save. If a later item fails, for
            // example on an unknown role name, earlier deletions stay committed.
            foreach (DeleteResourceUserRoleDto dto in deleteResourceUserRolesDtoEnu)
            {
                await DeleteUserRoleFromResourceAsync(dto);
            }
        }

        public async Task<bool> CanUserAccessResourceAsync(ResourceUserRoleDto resourceUserRolesDto)
        {
            var role = await _rolesService.GetByNameAsync(resourceUserRolesDto.RoleName);
            // Writes the resolved id back into the caller's DTO. GetUserGroupIds reads it to limit
            // the group lookup to this role.
            resourceUserRolesDto.RoleId = role.Id;

            // The base query fixes role, resource and tenant and is reused for both the direct
            // check and the group check.
            var query = GetQueryable()
                .Where(x => x.RoleId == resourceUserRolesDto.RoleId)
                .Where(x => x.ResourceId == resourceUserRolesDto.ResourceId && x.ResourceType == resourceUserRolesDto.ResourceType)
                .Where(x => x.TenantId == resourceUserRolesDto.TenantId);

            var hasUserRole = await query
                .Where(x => x.UserOrGroupId == resourceUserRolesDto.UserOrGroupId)
                .AnyAsync(CancellationToken);

            if (hasUserRole)
            {
                return true;
            }

            // Example: user U has no row of its own, but group G holds the role on this resource.
            // G is collected, the identity service confirms U is in G, and the second query finds
            // G's row, so the result is true.
            var userGroupIds = await GetUserGroupIds(resourceUserRolesDto);

            // When no group contains the user, the short-circuit skips the second database query.
            return userGroupIds.Any() && await query
                .Where(x => userGroupIds.Contains(x.UserOrGroupId))
                .AnyAsync(CancellationToken);          
        }

        public async Task<CreateResourceUserRoleResponseDto> CreateUserRoleForResourceAsync(CreateResourceUserRoleRequestDto resourceUserRolesCreateDto)
        {
            var role = await _rolesService.GetByNameAsync(resourceUserRolesCreateDto.RoleName);

            var entity = _mapper.Map<ResourceUserRoleEntity>(resourceUserRolesCreateDto);
            entity.RoleId = role.Id;
            try
            {
                _dbContext.Add(entity);
                await _dbContext.SaveChangesAsync(CancellationToken);
             }
            catch (Exception)
            {
                // Detaching removes the failed Added entity from the context's tracking. A later
                // SaveChangesAsync on the same context then does not try to insert it again.
                _dbContext.Entry(entity).State = EntityState.Detached;
                throw;
            }          
             
            return _mapper.Map<CreateResourceUserRoleResponseDto>(entity);
        }

        public async Task DeleteAllUserRolesForResource(ResourceUserRoleDto resourceUserRolesDto)
        {
            // Removes every assignment on the resource in this tenant, for all users, groups and
            // roles.
            var query = GetQueryable()
                .Where(x => x.TenantId == resourceUserRolesDto.TenantId)
                .Where(x => x.ResourceType == resourceUserRolesDto.ResourceType)
                .Where(x => x.ResourceId == resourceUserRolesDto.ResourceId);

            // RemoveRange enumerates the query, loading the matching rows and marking them
            // deleted. Nothing is removed until the save.
            _dbContext.RemoveRange(query);
            await _dbContext.SaveChangesAsync(CancellationToken);
        }

        public async Task DeleteUserRoleFromResourceAsync(DeleteResourceUserRoleDto resourceUserRolesDto)
        {
            var role = await _rolesService.GetByNameAsync(resourceUserRolesDto.RoleName);

            // All five fields must match, so this removes one user's or group's assignment of one
            // role. No match deletes nothing and raises no error.
            var query = GetQueryable()
                .Where(x => x.TenantId == resourceUserRolesDto.TenantId)
                .Where(x => x.UserOrGroupId == resourceUserRolesDto.UserOrGroupId)
                .Where(x => x.ResourceType == resourceUserRolesDto.ResourceType)
                .Where(x => x.ResourceId == resourceUserRolesDto.ResourceId)
                .Where(x => x.RoleId == role.Id);

            _dbContext.RemoveRange(query);
            await _dbContext.SaveChangesAsync(CancellationToken);
        }


        public async Task<IEnumerable<AllResourceUserRoleForUserResponseDto>> GetAllResourceUserRolesForUserAndResourceAsync(
            ResourceUserRoleDto resourceUserRolesDto)
        {
            // Rows are filtered by resource type and tenant only. The DTO's ResourceId and RoleId,
            // when set, narrow just the group lookup.
            var query = GetQueryable()
                .Where(x => x.ResourceType == resourceUserRolesDto.ResourceType)
                .Where(x => x.TenantId == resourceUserRolesDto.TenantId);

            var userGroupIds = await GetUserGroupIds(resourceUserRolesDto);

            if (userGroupIds.Any())
            {
                // The user's own id is added so direct assignments match too. Example: groups [G1]
                // with user U gives rows for U or G1; with no groups found, only rows for U are
                // returned.
                userGroupIds = userGroupIds.Append(resourceUserRolesDto.UserOrGroupId);

                query = query
                    .Where(x => userGroupIds.Contains(x.UserOrGroupId));
            }
            else
            {
                query = query
                    .Where(x => x.UserOrGroupId == resourceUserRolesDto.UserOrGroupId);
            }

            var result = await query.ToArrayAsync(CancellationToken);
            return _mapper.Map<IEnumerable<AllResourceUserRoleForUserResponseDto>>(result);
        }

        public async Task<IEnumerable<AllUsersResourceUserRoleResponseDto>> GetAllUsersAndGroupsForResourceAsync(ResourceUserRoleDto resourceUserRolesDto)
        {
            // Include eager-loads the Role navigation along with each row before mapping.
            var query = GetQueryable().Include("Role")
                .Where(x => x.ResourceType == resourceUserRolesDto.ResourceType)
                .Where(x => x.ResourceId == resourceUserRolesDto.ResourceId)
                .Where(x => x.TenantId == resourceUserRolesDto.TenantId);

            var result = await query.ToArrayAsync(CancellationToken);
            return _mapper.Map<IEnumerable<AllUsersResourceUserRoleResponseDto>>(result);
        }

        /// <summary>
        /// Only rows of the current tenant are matched.
        /// </summary>
        public async Task<IEnumerable<ResourceUserRoleDto>> GetEntitiesWithARoleAsync(IEnumerable<Guid> entityGuidList, string roleName, string resourceType)
        {
            var role = await _rolesService.GetByNameAsync(roleName);

            // The list is matched against ResourceId, so it holds resource ids, and an empty list
            // yields no rows. The tenant comes from the context, not from an argument.
            var query = GetQueryable()
                .Where(x => entityGuidList.Contains(x.ResourceId))
                .Where(x => x.RoleId == role.Id)
                .Where(x => x.ResourceType == resourceType)
                .Where(x => x.TenantId == _rbacContext.TenantId);

            var result = await query.ToArrayAsync(CancellationToken);
            return _mapper.Map<IEnumerable<ResourceUserRoleDto>>(result);
        }

        /// <summary>
        /// Reassigns the matching row of the DTO's user or group to a new user or group.
        /// </summary>
        public async Task UpdateUserRoleForResourceAsync(ResourceUserRoleDto resourceUserRolesDto, Guid userOrGroupId)
        {
            var role = await _rolesService.GetByNameAsync(resourceUserRolesDto.RoleName);

            var query = GetQueryable()
                .Where(x => x.TenantId == resourceUserRolesDto.TenantId)
                .Where(x => x.UserOrGroupId == resourceUserRolesDto.UserOrGroupId)
                .Where(x => x.ResourceType == resourceUserRolesDto.ResourceType)
                .Where(x => x.ResourceId == resourceUserRolesDto.ResourceId)
                .Where(x => x.RoleId == role.Id);
            // Only the first matching row is changed. It is tracked by the context, so setting the
            // property and saving is enough to update it.
            var entity = await query.FirstOrDefaultAsync(CancellationToken);

            if (entity != null)
            {
                entity.UserOrGroupId = userOrGroupId;
                await _dbContext.SaveChangesAsync(CancellationToken);
            }
            else
            {
                throw new RbacRecordNotFoundException(ErrorCodes.ItemNotFound, $"User {userOrGroupId} do not have role {resourceUserRolesDto.RoleName} on resource {resourceUserRolesDto.ResourceId}");
            }
        }


        private async Task<IEnumerable<Guid>> GetUserGroupIds(ResourceUserRoleDto dto)
        {
            var groupQuery = GetQueryable();
            // An empty Guid or a blank type leaves that field unfiltered, so the lookup widens to
            // groups with any role, resource or type.
            if (dto.RoleId != Guid.Empty)
                groupQuery = groupQuery.Where(x => x.RoleId == dto.RoleId);

            if (dto.ResourceId != Guid.Empty)
                groupQuery = groupQuery.Where(x => x.ResourceId == dto.ResourceId);

            if (!string.IsNullOrWhiteSpace(dto.ResourceType))
                groupQuery = groupQuery.Where(x => x.ResourceType == dto.ResourceType);

            // Only local and directory groups are kept. The same group may appear more than once
            // if it holds several matching rows.
            var allGroupIds = await groupQuery
                .Where(x => x.UserType == IdentityObjectType.LocalGroup || x.UserType == IdentityObjectType.DirectoryGroup)
                .Where(x => x.TenantId == dto.TenantId)
                .Select(x => x.UserOrGroupId)
                .ToListAsync(CancellationToken);

            // The identity service returns the subset the user belongs to, or an empty list on any
            // error or empty input.
            return await _identityService.GetGroupMembershipAsync(dto.UserOrGroupId, allGroupIds);
        }
    }
}
