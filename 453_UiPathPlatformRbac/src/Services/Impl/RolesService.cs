using AutoMapper;
using Microsoft.EntityFrameworkCore;
using UiPath.Platform.Rbac.DTOs;
using UiPath.Platform.Rbac.Domain;
using UiPath.Platform.Rbac.Enums;
using UiPath.Platform.Rbac.Exceptions;
using UiPath.Platform.Rbac.Persistence;
using UiPath.Platform.Rbac.Properties;

namespace UiPath.Platform.Rbac.Services.Impl;

/// <summary>
/// Roles service implementation
/// </summary>
public class RolesService : RbacBaseEntityService<RoleEntity, RoleDto>, IRolesService
{
    public RolesService(IRbacContext rbacContext, RbacDbContext dbContext, IMapper mapper)
        : base(rbacContext, dbContext, mapper)
    {
    }
    
    /// <summary>
    /// Get all Roles present in a tenancy
    /// </summary>
    /// <returns>List of Roles</returns>
    public async Task<IEnumerable<RoleDto>> GetAllRoles(string? resourceType = null)
    {
        var queryable = GetQueryable();

        if (resourceType != null)
        {
            queryable = queryable.Where(x => x.ResourceType == resourceType);
        }

        var roles = await queryable.ToArrayAsync(CancellationToken);
        return _mapper.Map<IEnumerable<RoleDto>>(roles);
    }

    /// <summary>
    /// Get role by name
    /// </summary>
    /// <param name="roleName">name of the role</param>
    /// <param name="resourceType">resource type</param>
    /// <returns>Role Dto with role metadata</returns>
    public async Task<RoleDto> GetByNameAndResourceTypeAsync(string roleName, string resourceType)
    {
        var role = await GetQueryable()
            .Where(x => x.Name == roleName && x.ResourceType == resourceType)
            .FirstOrDefaultAsync(CancellationToken);

        if (role == null)
        {
            throw new RbacRecordNotFoundException(ErrorCodes.ItemNotFound, $"Role {roleName} with ResourceType {resourceType} is not found");
        }
        return MapToDto(role);
    }

    /// <summary>
    /// Get role ids with specific permissions
    /// </summary>
    /// <param name="permissionNames">Permission names</param>
    /// <returns>role ids</returns>
    public async Task<IEnumerable<Guid>> GetRoleIdsWithPermissionsAsync(IEnumerable<string> permissionNames)
    {
        // Returns one id per matching role-permission row, with no Distinct, so a role that holds
        // two of the given names appears twice. An empty name list matches no rows.
        var roleIds = await _dbContext.RbacRolePermissiosEntity
            .Where(x => permissionNames.Contains(x.Permission))
            .Select(x => x.RoleId)
            .ToListAsync(CancellationToken);

        return roleIds;
    }

    /// <summary>
    /// Get all permissions by role ids
    /// </summary>
    /// <param name="roleIds">Role Ids</param>
    /// <returns>permissions </returns>
    public async Task<IEnumerable<string>> GetAllPermissionsByRoleIdsAsync(IEnumerable<Guid> roleIds)
    {
        // Distinct collapses a permission shared by several roles into one entry. An empty id list
        // gives an empty result.
        var permissions = await _dbContext.RbacRolePermissiosEntity
            .Where(x => roleIds.Contains(x.RoleId))
            .Select(x => x.Permission)
            .Distinct()
            .ToListAsync(CancellationToken);

        return permissions;
    }


    /// <summary>
    /// Get role by Id.
    /// </summary>
    /// <param name="roleId">Id of the role</param>
    /// <returns>Role Dto with role metadata</returns>
    public async Task<RoleDto> GetByIdAsync(Guid roleId)
    {
        var role = MapToDto(await GetRoleEntityByIdAsync(roleId));
        role.Permissions = await GetAllPermissionsByRoleIdsAsync(new[] { roleId });
        return role;
    }

    /// <summary>
    /// Create new role.
    /// </summary>
    /// <param name="createRoleRequestDto">Create role request</param>
    /// <returns>Created role</returns>
    public async Task<RoleDto> CreateRoleAsync(RoleDto createRoleRequestDto)
    {
        var roleEntity = _mapper.Map<RoleEntity>(createRoleRequestDto);
        roleEntity.CreatedBy = roleEntity.UpdatedBy = _rbacContext.UserId;
        roleEntity.Created = roleEntity.Updated = DateTime.UtcNow;
        roleEntity.TenantId = _rbacContext.TenantId;
        await using var transaction = await _dbContext.Database.BeginTransactionAsync();

        try
        {
            // Add role record
            _dbContext.Add(roleEntity);
            await _dbContext.SaveChangesAsync(CancellationToken);
        }
        catch
        {
            // Detaching the entity stops a failed insert from being saved again by a later
            // SaveChangesAsync on this shared context. The transaction is then disposed without
            // commit, so nothing is kept.
            _dbContext.Entry(roleEntity).State = EntityState.Detached;
            throw;
        }

        // Each new row gets the role Id that the first SaveChangesAsync assigned. That is why the
        // role is saved before its permissions inside the same transaction.
        var permissionEntities = createRoleRequestDto.Permissions.Select(permission => new RolePermissionEntity
        {
            Permission = permission,
            RoleId = roleEntity.Id,
            CreatedBy = _rbacContext.UserId,
            UpdatedBy = _rbacContext.UserId,
            Created = DateTime.UtcNow,
            Updated = DateTime.UtcNow,
            TenantId = _rbacContext.TenantId
        }).ToList();

        try
        {
            //Bulk add role permissions
            _dbContext.AddRange(permissionEntities);
            await _dbContext.SaveChangesAsync(CancellationToken);
        }
        catch
        {
            foreach (var permissionEntity in permissionEntities)
            {
                _dbContext.Entry(permissionEntity).State = EntityState.Detached;
            }
            throw;
        }

        await transaction.CommitAsync();

        var createdRoleDto = MapToDto(roleEntity);
        // The response echoes the requested permission names rather than reading them back from
        // the database. Duplicates in the request are therefore kept in the result as sent.
        createdRoleDto.Permissions = createRoleRequestDto.Permissions;

        return createdRoleDto;
    }

    /// <summary>
    /// Update a role based on id.
    /// </summary>
    /// <param name="updateRoleRequestDto">Update role request</param>
    /// <returns>updated role</returns>
    public async Task<RoleDto> UpdateRoleAsync(UpdateRoleRequestDto updateRoleRequestDto)
    {
        // The transaction covers the description update and the permission diff, so a failure in
        // the second save also rolls back the first.
        await using var transaction = await _dbContext.Database.BeginTransactionAsync();

        var roleEntity = await GetRoleEntityByIdAsync(updateRoleRequestDto.Id);

        try
        {
            //Update role description
            roleEntity.Description = updateRoleRequestDto.Description;
            roleEntity.UpdatedBy = _rbacContext.UserId;
            roleEntity.Updated = DateTime.UtcNow;

            await _dbContext.SaveChangesAsync(CancellationToken);
        }
        catch
        {
            _dbContext.Entry(roleEntity).State = EntityState.Detached;
            throw;
        }


        var permissions = await _dbContext.RbacRolePermissiosEntity
            .Where(x => x.RoleId == roleEntity.Id)
            .ToListAsync(CancellationToken);

        var newPermissionEntities = updateRoleRequestDto.Permissions
            .Select(permission => new RolePermissionEntity
            {
                Permission = permission,
                RoleId = roleEntity.Id,
                CreatedBy = _rbacContext.UserId,
                UpdatedBy = _rbacContext.UserId,
                Created = DateTime.UtcNow,
                Updated = DateTime.UtcNow,
                TenantId = _rbacContext.TenantId
            })
            .ToList();

        // Get new permission records to be added to the database.
        var permissionsToAdd = newPermissionEntities.Except(permissions).ToList();
        // Get old permission records to be deleted from the database.
        var permissionsToDelete = permissions.Except(newPermissionEntities).ToList();

        try
        {
            //Delete role permissions
            _dbContext.RemoveRange(permissionsToDelete);

            //Add role permissions
            _dbContext.AddRange(permissionsToAdd);

            await _dbContext.SaveChangesAsync(CancellationToken);
        }
        catch
        {
            // After a failure, the removed and added rows are detached so the context holds no
            // pending changes from this call.
            foreach (var permissionEntity in permissionsToDelete.Concat(permissionsToAdd))
            {
                _dbContext.Entry(permissionEntity).State = EntityState.Detached;
            }
            throw;
        }

        await transaction.CommitAsync();

        var updatedRoleDto = MapToDto(roleEntity);
        // As in create, the request's names are returned rather than the stored set.
        updatedRoleDto.Permissions = updateRoleRequestDto.Permissions;

        return updatedRoleDto;
    }

    /// <summary>
    /// Checks if the role name already exists
    /// </summary>
    /// <param name="roleName">role name</param>
    /// <param name="resourceType">Resource type like tasks, system, augmentation</param>
    /// <returns>true if exists</returns>
    public async Task<bool> CheckRoleNameExistAsync(string roleName, string resourceType)
    {
        return await GetQueryable().AnyAsync(r => r.Name == roleName && r.ResourceType == resourceType, CancellationToken);
    }

    /// <summary>
    /// Delete role 
    /// </summary>
    /// <param name="roleId">Id of the role to be deleted</param>
    public async Task DeleteRoleAsync(Guid roleId)
    {
        //Get the entity before deleting
        var resourceUserRoleEntity = await _dbContext.ResourceUserRolesEntity
            .Where(x => x.RoleId == roleId)
            .ToListAsync(CancellationToken);

        var permissionEntities = await _dbContext.RbacRolePermissiosEntity
            .Where(x => x.RoleId == roleId)
            .ToListAsync(CancellationToken);

        // Throws RbacRecordNotFoundException before anything is removed when the role does not
        // exist, after the two child lists have already been loaded.
        var roleEntity = await GetRoleEntityByIdAsync(roleId);

        // The assignments, permissions and role are staged together and written by one
        // SaveChangesAsync. Without an explicit transaction here, that single save is the atomic
        // unit.
        try
        {
            //Delete resource user roles associated with this role.
            _dbContext.RemoveRange(resourceUserRoleEntity);

            //Delete role permissions
            _dbContext.RemoveRange(permissionEntities);

            //Delete role
            _dbContext.Remove(roleEntity);

            await _dbContext.SaveChangesAsync(CancellationToken);
        }
        catch
        {
            foreach (var resourceUserRole in resourceUserRoleEntity)
            {
                _dbContext.Entry(resourceUserRole).State = EntityState.Detached;
            }
            _dbContext.Entry(roleEntity).State = EntityState.Detached;
            foreach (var permissionEntity in permissionEntities)
            {
                _dbContext.Entry(permissionEntity).State = EntityState.Detached;
            }
            throw;
        }
    }

    /// <summary>
    /// Bulk delete roles
    /// </summary>
    /// <param name="roleIds">list of roleIds</param>
    /// <returns></returns>
    public async Task BulkDeleteRoleAsync(IEnumerable<Guid> roleIds)
    {
        // DeleteRoleAsync opens no transaction of its own, so every role's save runs inside this
        // one. A missing id throws, and the commit is skipped for all earlier deletions.
        await using var transaction = await _dbContext.Database.BeginTransactionAsync();
        foreach (var roleId in roleIds)
        {
            await DeleteRoleAsync(roleId);
        }

        await transaction.CommitAsync();
    }

    /// <summary>
    ///  Get a role based on RoleId.
    /// </summary>
    /// <param name="roleId">Id of the role</param>
    /// <returns>Role entity</returns>
    private async Task<RoleEntity> GetRoleEntityByIdAsync(Guid roleId)
    {
        // GetQueryable is used here, as everywhere else in this class, instead of the raw set. Any
        // filter it applies also governs lookups by id.
        var role = await GetQueryable().Where(x => x.Id == roleId).FirstOrDefaultAsync(CancellationToken);
        if (role == null)
        {
            throw new RbacRecordNotFoundException(Enums.ErrorCodes.ItemNotFound, string.Format(
                Resources.Role_RoleId_Not_Found, roleId));
        }
        return role;
    }
}
