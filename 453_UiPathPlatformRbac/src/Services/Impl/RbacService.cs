/*
 * Manages assignments that link a user or group to a role on one resource of a given type within a
 * tenant. Each assignment is a ResourceUserRoleEntity row, read through the base service's
 * queryable and written through the EF Core context. Role names are turned into role ids by the
 * roles service before creates, checks and deletes, and permission checks turn permissions into
 * role ids the same way. Access checks look at the caller's own rows first. If none match, they
 * collect groups holding matching rows and ask the identity service which of those the user
 * belongs to, so membership through a group also grants access.
 */
using AutoMapper;
using UiPath.Platform.Rbac.DTOs;
using UiPath.Platform.Rbac.Persistence;
using Microsoft.EntityFrameworkCore;
using UiPath.Platform.Rbac.Domain;
using UiPath.Platform.Rbac.Enums;
using UiPath.Platform.Rbac.Exceptions;

namespace UiPath.Platform.Rbac.Services.Impl;

public class RbacService : RbacBaseEntityService<ResourceUserRoleEntity, ResourceUserRoleDto>, IRbacService
{
    /// <summary>
    /// Used only by GetUserGroupIds, which asks it which candidate groups the user is a member of.
    /// </summary>
    private readonly IRbacIdentityService _identityService;
    /// <summary>
    /// Turns role names or permissions into role ids, and role ids into permission names.
    /// </summary>
    private readonly IRolesService _rolesService;

    public RbacService(IRbacContext rbacContext, RbacDbContext dbContext, IMapper mapper,
        IRbacIdentityService identityService,
        IRolesService rolesService) : base(rbacContext, dbContext, mapper)
    {
        _identityService = identityService;
        _rolesService = rolesService;
    }

    /// <summary>
    /// Each item does its own role lookup and SaveChangesAsync, so a failure partway through leaves
    /// the earlier deletions saved.
    /// </summary>
    public async Task BulkDeleteUserRoleFromResourceAsync(
        IEnumerable<DeleteResourceUserRoleDto> deleteResourceUserRolesDtoEnu)
    {
        foreach (var deleteResourceUserRolesDto in deleteResourceUserRolesDtoEnu)
        {
            await DeleteUserRoleFromResourceAsync(deleteResourceUserRolesDto);
        }
    }

    /// <summary>
    /// Same per-item saving as above: deletions made before a failing item stay committed.
    /// </summary>
    public async Task BulkDeleteUserFromResourceAsync(IEnumerable<DeleteResourceUserDto> deleteResourceUsersDtos)
    {
        foreach (var deleteResourceUsersDto in deleteResourceUsersDtos)
        {
            await DeleteUserFromResourceAsync(deleteResourceUsersDto);
        }
    }

    public async Task<bool> CanUserAccessResourceAsync(ResourceUserRoleDto resourceUserRolesDto)
    {
        // The resolved id is written back into the caller's DTO. GetUserGroupIds reads that
        // RoleId, so only groups holding this same role on this resource are considered.
        var role = await _rolesService.GetByNameAndResourceTypeAsync(resourceUserRolesDto.RoleName,
            resourceUserRolesDto.ResourceType);
        resourceUserRolesDto.RoleId = role.Id;
        // The query is not run here; the direct check and the group check below both narrow and
        // run it.
        var query = GetQueryable()
            .Where(x =>
                x.RoleId == resourceUserRolesDto.RoleId && x.ResourceId == resourceUserRolesDto.ResourceId &&
                x.ResourceType == resourceUserRolesDto.ResourceType && x.TenantId == resourceUserRolesDto.TenantId);

        var resourceUserRoleForUser = await query.Where(x => x.UserOrGroupId == resourceUserRolesDto.UserOrGroupId)
            .AnyAsync(CancellationToken);
        // A direct assignment returns early and skips the identity service call.
        if (resourceUserRoleForUser)
        {
            return true;
        }

        var userGroupIds = await GetUserGroupIds(resourceUserRolesDto);
        // With no qualifying group memberships the result is false without a second database
        // query.
        var request = userGroupIds.Any()
            ? await query.Where(x => userGroupIds.Contains(x.UserOrGroupId)).AnyAsync(CancellationToken)
            : false;

        return request;
    }

    public async Task<bool> CanUserAccessResourceAsync(ResourceUserPermissionsDto resourceUserPermissionsDto)
    {
        // The role ids the roles service returns for the requested permissions. If this is empty,
        // the Contains filter matches nothing, so both checks below end up false.
        var roleIds = await _rolesService.GetRoleIdsWithPermissionsAsync(resourceUserPermissionsDto.Permissions);

        var query = GetQueryable()
            .Where(x => roleIds.Contains(x.RoleId) && x.ResourceId == resourceUserPermissionsDto.ResourceId &&
                        x.ResourceType == resourceUserPermissionsDto.ResourceType &&
                        x.TenantId == resourceUserPermissionsDto.TenantId);

        var resourceUserRoleForUser = await query.Where(x => x.UserOrGroupId == resourceUserPermissionsDto.UserOrGroupId)
            .AnyAsync(CancellationToken);
        if (resourceUserRoleForUser)
        {
            return true;
        }

        // Passing roleIds limits candidate groups to those holding one of these roles. An empty
        // list removes the role filter there, but the final query still requires a matching role.
        var userGroupIds = await GetUserGroupIds(resourceUserPermissionsDto, roleIds);
        var result = userGroupIds.Any()
            ? await query.Where(x => userGroupIds.Contains(x.UserOrGroupId)).AnyAsync(CancellationToken)
            : false;

        return result;
    }

    public async Task<CreateResourceUserRoleResponseDto> CreateUserRoleForResourceAsync(
        CreateResourceUserRoleRequestDto resourceUserRolesCreateDto)
    {
        var role = await _rolesService.GetByNameAndResourceTypeAsync(resourceUserRolesCreateDto.RoleName,
            resourceUserRolesCreateDto.ResourceType);

        // The mapper copies the request fields. RoleId is set afterwards because the request
        // carries only a role name.
        var entity = _mapper.Map<ResourceUserRoleEntity>(resourceUserRolesCreateDto);
        entity.RoleId = role.Id;
        try
        {
            _dbContext.Add(entity);
            await _dbContext.SaveChangesAsync(CancellationToken);
        }
        catch (Exception)
        {
            // Detaching stops the context from retrying this insert on a later SaveChangesAsync of
            // the same context.
            _dbContext.Entry(entity).State = EntityState.Detached;
            throw;
        }

        return _mapper.Map<CreateResourceUserRoleResponseDto>(entity);
    }

    public async Task<CreateResourceUserRolesResponseDto> CreateUserRolesForResourceAsync(
        CreateResourceUserRolesRequestDto createResourceUserRolesRequestDto)
    {
        // One query loads every role of the resource type, keyed by name. ToDictionary throws if
        // two roles share a name.
        var rolesDictionary = (await _rolesService.GetAllRoles(createResourceUserRolesRequestDto.ResourceType))
            .ToDictionary(r => r.Name, r => r.Id);

        var entities = new List<ResourceUserRoleEntity>();
        // Each role name becomes its own entity mapped from the same request. An unknown name
        // throws before anything is added, so nothing is inserted. A name repeated in the request
        // yields duplicate entities.
        foreach (var roleName in createResourceUserRolesRequestDto.RoleNames)
        {
            var entity = _mapper.Map<ResourceUserRoleEntity>(createResourceUserRolesRequestDto);
            if (!rolesDictionary.TryGetValue(roleName, out var roleId))
            {
                throw new RbacRecordNotFoundException(ErrorCodes.ItemNotFound,
                    $"Role {roleName} with ResourceType {createResourceUserRolesRequestDto.ResourceType} is not found");
            }

            entity.RoleId = roleId;
            entities.Add(entity);
        }

        try
        {
            // All rows go in with one SaveChangesAsync call; on failure every new entity is
            // detached before rethrowing.
            _dbContext.AddRange(entities);
            await _dbContext.SaveChangesAsync(CancellationToken);
        }
        catch (Exception)
        {
            foreach (var entity in entities)
            {
                _dbContext.Entry(entity).State = EntityState.Detached;
            }
            throw;
        }


        // The rows differ only in RoleId, so the first row supplies the shared fields. For
        // RoleNames ["A","B"], two rows are saved and the response lists both names.
        var result = _mapper.Map<CreateResourceUserRolesResponseDto>(entities.FirstOrDefault());
        result.RoleNames = createResourceUserRolesRequestDto.RoleNames;
        return result;
    }

    public async Task DeleteAllUserRolesForResource(ResourceUserRoleDto resourceUserRolesDto)
    {
        // Matches every user, group and role on the resource in the tenant. RemoveRange enumerates
        // the query, loading the matching rows so they can be deleted. If nothing matches, the
        // save changes nothing.
        var foundUserRolesToDelete = GetQueryable()
            .Where(x => x.TenantId == resourceUserRolesDto.TenantId)
            .Where(x => x.ResourceType == resourceUserRolesDto.ResourceType)
            .Where(x => x.ResourceId == resourceUserRolesDto.ResourceId);
        _dbContext.RemoveRange(foundUserRolesToDelete);
        await _dbContext.SaveChangesAsync(CancellationToken);
    }

    public async Task DeleteUserRoleFromResourceAsync(DeleteResourceUserRoleDto resourceUserRolesDto)
    {
        var role = await _rolesService.GetByNameAndResourceTypeAsync(resourceUserRolesDto.RoleName,
            resourceUserRolesDto.ResourceType);
        // Filtering by role id removes only this role; the user's other roles on the resource
        // stay.
        var foundUserRolesToDelete = GetQueryable()
            .Where(x => x.TenantId == resourceUserRolesDto.TenantId)
            .Where(x => x.UserOrGroupId == resourceUserRolesDto.UserOrGroupId)
            .Where(x => x.ResourceType == resourceUserRolesDto.ResourceType)
            .Where(x => x.ResourceId == resourceUserRolesDto.ResourceId)
            .Where(x => x.RoleId == role.Id);
        _dbContext.RemoveRange(foundUserRolesToDelete);
        await _dbContext.SaveChangesAsync(CancellationToken);
    }

    public async Task DeleteUserFromResourceAsync(DeleteResourceUserDto resourceUserDto)
    {
        // Unlike DeleteUserRoleFromResourceAsync there is no role filter, so every role of this
        // user or group on the resource goes.
        var foundUserRolesToDelete = GetQueryable()
            .Where(x => x.TenantId == resourceUserDto.TenantId)
            .Where(x => x.UserOrGroupId == resourceUserDto.UserOrGroupId)
            .Where(x => x.ResourceType == resourceUserDto.ResourceType)
            .Where(x => x.ResourceId == resourceUserDto.ResourceId);
        _dbContext.RemoveRange(foundUserRolesToDelete);
        await _dbContext.SaveChangesAsync(CancellationToken);
    }

    public async Task<IEnumerable<string>> GetUserPermissions(ResourceUserDto dto)
    {
        // An empty role list leaves candidate groups unfiltered by role. The caller's own id is
        // appended so roles from direct rows and group rows are gathered together.
        var userGroupIds = await GetUserGroupIds(dto, Enumerable.Empty<Guid>());
        var roles = await GetUserRoles(dto.TenantId, dto.ResourceType, dto.ResourceId,
            userGroupIds.Append(dto.UserOrGroupId));
        // With no roles, the roles service is not called.
        if (!roles.Any())
        {
            return Enumerable.Empty<string>();
        }

        return await _rolesService.GetAllPermissionsByRoleIdsAsync(roles.Select(x => x.Id));
    }

    private async Task<IEnumerable<RoleDto>> GetUserRoles(Guid tenantId, string resourceType, Guid resourceId,
        IEnumerable<Guid> userOrGroupIds)
    {
        // Role is included by its navigation name and projected. Distinct returns a role held both
        // directly and through a group only once.
        var roles = GetQueryable()
            .Include("Role")
            .Where(x => x.ResourceType == resourceType)
            .Where(x => x.ResourceId == resourceId)
            .Where(x => userOrGroupIds.Contains(x.UserOrGroupId))
            .Where(x => x.TenantId == tenantId)
            .Select(x => x.Role)
            .Distinct();

        return _mapper.Map<IEnumerable<RoleDto>>(await roles.ToArrayAsync(CancellationToken));
    }

    public async Task<IEnumerable<AllResourceUserRoleForUserResponseDto>>
        GetAllResourceUserRolesForUserAndResourceAsync(ResourceUserRoleDto resourceUserRolesDto)
    {
        // There is no ResourceId filter here, so assignments on every resource of this type are
        // returned.
        var query = GetQueryable()
            .Where(x => x.ResourceType == resourceUserRolesDto.ResourceType)
            .Where(x => x.TenantId == resourceUserRolesDto.TenantId);

        // With the DTO's RoleId and ResourceId empty, the group lookup drops those filters and
        // spans the whole resource type.
        var userGroupIds = await GetUserGroupIds(resourceUserRolesDto);
        if (userGroupIds.Any())
        {
            // The caller's own id is added only when groups were found. Otherwise the equality
            // filter below selects the same direct rows.
            userGroupIds = userGroupIds.Append(resourceUserRolesDto.UserOrGroupId);
            query = query.Where(x => userGroupIds.Contains(x.UserOrGroupId));
        }
        else
        {
            query = query.Where(x => x.UserOrGroupId == resourceUserRolesDto.UserOrGroupId);
        }

        return _mapper.Map<IEnumerable<AllResourceUserRoleForUserResponseDto>>(
            await query.ToArrayAsync(CancellationToken));
    }

    public async Task<IEnumerable<AllUsersResourceUserRoleResponseDto>> GetAllUsersAndGroupsForResourceAsync(
        ResourceUserRoleDto resourceUserRolesDto)
    {
        // Returns every assignment on the resource regardless of user or group, with Role loaded
        // for the mapping.
        var query = GetQueryable()
            .Include("Role")
            .Where(x => x.ResourceType == resourceUserRolesDto.ResourceType)
            .Where(x => x.ResourceId == resourceUserRolesDto.ResourceId)
            .Where(x => x.TenantId == resourceUserRolesDto.TenantId);

        return _mapper.Map<IEnumerable<AllUsersResourceUserRoleResponseDto>>(
            await query.ToArrayAsync(CancellationToken));
    }

    /// <summary>
    /// Rows of other tenants are left out by the context's tenant query filter.
    /// </summary>
    public async Task<IEnumerable<ResourceUserRoleDto>> GetEntitiesWithARoleAsync(IEnumerable<Guid> entityGuidList,
        string roleName, string resourceType)
    {
        var role = await _rolesService.GetByNameAndResourceTypeAsync(roleName, resourceType);

        // The id list is matched with Contains against ResourceId, so rows for any listed resource
        // are returned.
        var query = GetQueryable()
            .Where(x => entityGuidList.Contains(x.ResourceId)).Where(x => x.RoleId == role.Id)
            .Where(x => x.ResourceType == resourceType);
        return _mapper.Map<IEnumerable<ResourceUserRoleDto>>(await query.ToArrayAsync(CancellationToken));
    }

    public async Task<IEnumerable<AllUsersResourceUserRoleResponseDto>>
        GetAllUsersAndGroupsByResourceAndUserOrGroupIdAsync(ResourceUserRoleDto resourceUserRolesDto)
    {
        // Covers only the given user or group's own rows; group membership is not expanded here.
        var query = GetQueryable()
            .Include("Role")
            .Where(x => x.UserOrGroupId == resourceUserRolesDto.UserOrGroupId)
            .Where(x => x.ResourceType == resourceUserRolesDto.ResourceType)
            .Where(x => x.ResourceId == resourceUserRolesDto.ResourceId)
            .Where(x => x.TenantId == resourceUserRolesDto.TenantId);

        return _mapper.Map<IEnumerable<AllUsersResourceUserRoleResponseDto>>(
            await query.ToArrayAsync(CancellationToken));
    }

    private Task<IEnumerable<Guid>> GetUserGroupIds(ResourceUserRoleDto dto)
    {
        // A Guid.Empty RoleId means no role filter; any other value restricts candidate groups to
        // that single role.
        return GetUserGroupIds(new ResourceUserDto { ResourceType = dto.ResourceType, ResourceId = dto.ResourceId, UserOrGroupId = dto.UserOrGroupId, UserType = dto.UserType, TenantId = dto.TenantId },
            dto.RoleId == Guid.Empty ? [] : [dto.RoleId]);
    }

    private async Task<IEnumerable<Guid>> GetUserGroupIds(ResourceUserDto dto, IEnumerable<Guid> roleIds)
    {
        var query = GetQueryable();
        // Null or empty roleIds leave the role filter off.
        if (roleIds?.Any() ?? false)
        {
            query = query.Where(x => roleIds.Contains(x.RoleId));
        }

        // An empty ResourceId or a blank ResourceType drops that filter, widening the search.
        if (dto.ResourceId != Guid.Empty)
            query = query.Where(x => x.ResourceId == dto.ResourceId);
        if (!string.IsNullOrWhiteSpace(dto.ResourceType))
            query = query.Where(x => x.ResourceType == dto.ResourceType);

        // Only rows whose UserType is a local or directory group are candidates. No Distinct is
        // applied, so a group with several matching rows appears more than once.
        var userGroupIds = await query
            .Where(x => x.UserType == IdentityObjectType.LocalGroup ||
                        x.UserType == IdentityObjectType.DirectoryGroup)
            .Where(x => x.TenantId == dto.TenantId)
            .Select(x => x.UserOrGroupId)
            .ToListAsync(CancellationToken);

        // No candidate groups means the identity service is not called.
        if (!userGroupIds.Any())
        {
            return Enumerable.Empty<Guid>();
        }

        // Returns whatever the identity service reports as the user's memberships among the
        // candidate groups.
        return await _identityService.GetGroupMembershipAsync(dto.UserOrGroupId, userGroupIds);
    }
}
