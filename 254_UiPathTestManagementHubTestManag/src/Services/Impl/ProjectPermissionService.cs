/*
 * Manages user role assignments on project resources through the RBAC service, adding
 * project-owner rules on top of the generic PermissionService base. The "Project Owner" role is
 * removed from ordinary assign and edit requests, and the current owner is protected from edits
 * and deletes. Ownership is granted only through SetProjectOwnerAsync or the transfer method,
 * which runs its RBAC changes in its own unit of work. Owner lookups go through
 * InternalGetProjectOwnersAsync, which finds the role holders and joins them to user records.
 * Access checks and accessible-project lists come from the assignments held by the caller's
 * identity provider id within the current tenant.
 */
using System.Collections.Immutable;
using AutoMapper;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using UiPath.Platform.Rbac.DTOs;
using UiPath.Platform.Rbac.Enums;
using UiPath.Platform.Rbac.Services;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Common.UnitOfWork;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.UserManagement.Services;
using UiPath.TestManagementHub.WebApiCommon.Service;

using ErrorCodes = UiPath.TestManagementHub.Common.Validators.ErrorCodes;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

[UnitOfWork]
public class ProjectPermissionService(
    IDbContextProvider<TestManagementDbContext> dbContextProvider,
    IServiceUtilities<ProjectPermissionService> serviceUtilities,
    IServiceProvider serviceProvider
) : PermissionService<ProjectPermissionDto>(dbContextProvider, serviceUtilities, serviceProvider), IProjectPermissionService
{
    public override string ResourceType => RoleResourceType.Project.ToString();

    public async Task<IDictionary<Guid, string>> AssignRolesAsync(AssignRolesToUsersRequest assignRolesToUsersRequest)
    {
        // Removes the owner role so an ordinary assignment can never grant ownership. For example,
        // ["Project Owner", "Read Only"] becomes ["Read Only"]. Except also drops duplicate names.
        assignRolesToUsersRequest.RoleNames = assignRolesToUsersRequest.RoleNames.Except(new[] { "Project Owner" }).ToArray();
        return await AssignRolesAsync(assignRolesToUsersRequest, assignRolesToUsersRequest.ProjectId);
    }

    public async Task EditUserRolesAsync(EditRolesUserRequest editRolesUserRequest)
    {
        var projectOwner = await InternalGetProjectOwnerAsync(editRolesUserRequest.ProjectId);
        // The owner's roles cannot be edited here. If the project has no owner, the left side is
        // null and the check does not fire.
        if (projectOwner?.Identifier == editRolesUserRequest.DirectoryUser.Identifier)
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.PermissionConflict, ErrorCodes.InvalidOperation_ProjectOwner_CannotBeEdited);
        }
        // Applies the same owner-role removal as AssignRolesAsync, so an edit cannot add ownership
        // to another user.
        editRolesUserRequest.RoleNames = editRolesUserRequest.RoleNames.Except(new[] { "Project Owner" }).ToArray();
        await EditUserRolesAsync(editRolesUserRequest, editRolesUserRequest.ProjectId);
    }

    public async Task<PagingModel<ProjectPermissionDto>> GetUserListWithRolesAsync(Guid projectId, PagingSortingSearchRequestModel requestModel)
    {
        // MappingLogic is passed as the callback that turns each user's group of role entries into
        // one ProjectPermissionDto.
        return await GetUserListWithRolesAsync(projectId, requestModel, MappingLogic);
    }

    public async Task DeletePermissionsAsync(DeleteProjectPermissionsRequest deleteProjectPermissionsRequest)
    {
        var projectOwner = await InternalGetProjectOwnerAsync(deleteProjectPermissionsRequest.ProjectId);
        // This predicate keeps the current owner out of the deletion. When there is no owner, the
        // comparison is with null, so every listed user or group stays eligible.
        await DeletePermissionsAsync(deleteProjectPermissionsRequest, deleteProjectPermissionsRequest.ProjectId,
            userOrGroupId => userOrGroupId != projectOwner?.Identifier);
    }

    public async Task TransferProjectOwnerAsync(TransferOwnershipRequest transferOwnershipRequest)
    {
        var projectOwner = await InternalGetProjectOwnerAsync(transferOwnershipRequest.ProjectId);
        // Reads the previous owner's assignments on this project before they are deleted, so their
        // non-owner roles can be granted back afterwards.
        var alreadyAssignedRolesData = projectOwner == null ? null : (await RbacService.GetAllUsersAndGroupsByResourceAndUserOrGroupIdAsync(
            new ResourceUserRoleDto
            {
                ResourceType = ObjectType.Project.ToString(),
                ResourceId = transferOwnershipRequest.ProjectId,
                UserOrGroupId = projectOwner.Identifier,
                TenantId = TenantId
            })
        );
        // For example, an owner holding Project Owner, Test Manager and Read Only keeps Test
        // Manager and Read Only. The array is empty when there was no owner.
        var rolesToAddBackToPreviousOwner = alreadyAssignedRolesData?.Select(r => r.RoleName).Where(r => r != "Project Owner").ToArray() ?? Array.Empty<string>();

        using var scope = ServiceScopeFactory.CreateScope();
        var uowProvider = scope.ServiceProvider.GetRequiredService<UiPath.Scheduler.Core.Transactions.IUnitOfWorkProvider>();
        // The delete, restore and grant run in a unit of work taken from a fresh service scope
        // with TransactionOption.RequiresNew. CompleteAsync is reached only if none of the calls
        // throws.
        using var unitOfWork = uowProvider.Create(UiPath.Scheduler.Core.Transactions.TransactionOption.RequiresNew);
        {
            if (projectOwner != null)
            {
                // Deletes every assignment the previous owner holds on this project, including the
                // owner role.
                await RbacService.DeleteUserFromResourceAsync(new DeleteResourceUserDto
                {
                    ResourceType = ObjectType.Project.ToString(),
                    ResourceId = transferOwnershipRequest.ProjectId,
                    UserOrGroupId = projectOwner.Identifier,
                    TenantId = TenantId
                });
            }
            // This array can be non-empty only when projectOwner was found, so projectOwner is not
            // null inside this block.
            if (rolesToAddBackToPreviousOwner.Any())
            {
                await RbacService.CreateUserRolesForResourceAsync(new CreateResourceUserRolesRequestDto
                {
                    ResourceType = ObjectType.Project.ToString(),
                    ResourceId = transferOwnershipRequest.ProjectId,
                    RoleNames = rolesToAddBackToPreviousOwner,
                    UserOrGroupId = projectOwner.Identifier,
                    TenantId = TenantId,
                    UserType = projectOwner.ObjectType,
                    Created = DateTime.UtcNow,
                    CreatedBy = IdentityProviderId,
                    Updated = DateTime.UtcNow,
                    UpdatedBy = IdentityProviderId
                });
            }
            // Only the owner role is added for the new user; any roles they already hold are left
            // as they are. Transferring to the current owner deletes their roles, restores the
            // non-owner ones and then grants ownership again.
            await RbacService.CreateUserRoleForResourceAsync(new CreateResourceUserRoleRequestDto
            {
                ResourceType = ObjectType.Project.ToString(),
                ResourceId = transferOwnershipRequest.ProjectId,
                RoleName = "Project Owner",
                UserOrGroupId = transferOwnershipRequest.User.Identifier,
                TenantId = TenantId,
                UserType = transferOwnershipRequest.User.ObjectType,
                Created = DateTime.UtcNow,
                CreatedBy = IdentityProviderId,
                Updated = DateTime.UtcNow,
                UpdatedBy = IdentityProviderId
            });
            await unitOfWork.CompleteAsync();
        }
    }

    public async Task SetProjectOwnerAsync(Guid projectId, Guid? userId = null)
    {
        // With no userId, this falls back to the current user; Nullable.Value throws if that is
        // also absent. The user is looked up by internal id, but RBAC is keyed by their identity
        // provider id.
        var userDto = await UserService.GetUserByIdAsync(userId ?? CurrentUserId.Value);
        // A new owner receives these three roles together in a single RBAC call.
        var roles = new[] { "Project Owner", "Test Manager", "Read Only" };
        var dto = new CreateResourceUserRolesRequestDto
        {
            ResourceId = projectId,
            UserOrGroupId = userDto.IdentityProviderId!.Value,
            ResourceType = ObjectType.Project.ToString(),
            TenantId = TenantId,
            RoleNames = roles,
            UserType = userDto.ObjectType ?? IdentityObjectType.User,
            Updated = DateTime.UtcNow,
            UpdatedBy = IdentityProviderId,
            Created = DateTime.UtcNow,
            CreatedBy = IdentityProviderId,
        };
        await RbacService.CreateUserRolesForResourceAsync(dto);
    }

    public async Task<IEnumerable<Guid>> GetProjectsAccessibleByCurrentUserAsync()
    {
        // No ResourceId is set, so the query covers every project assignment of the caller in this
        // tenant.
        var entityPermissionsDto = new ResourceUserRoleDto { ResourceType = ObjectType.Project.ToString(), UserOrGroupId = IdentityProviderId, TenantId = TenantId };
        var accessibleProjectList = await RbacService.GetAllResourceUserRolesForUserAndResourceAsync(entityPermissionsDto);
        // Distinct is needed because a user with several roles on one project gets one entry per
        // role.
        return accessibleProjectList.Select(entity => entity.ResourceId).Distinct().ToList();
    }

    public async Task<bool> IsProjectAccessible(Guid projectId, Guid? identityProviderId = null)
    {
        // The query names "Test Manager" as the role. The result is whatever
        // CanUserAccessResourceAsync decides for that role and identity.
        var resourceUserRolesDto = new ResourceUserRoleDto
        {
            ResourceType = ObjectType.Project.ToString(),
            ResourceId = projectId,
            UserOrGroupId = identityProviderId ?? IdentityProviderId,
            TenantId = TenantId,
            RoleName = "Test Manager"
        };
        return await RbacService.CanUserAccessResourceAsync(resourceUserRolesDto);
    }

    public async Task<IDictionary<Guid, DirectoryUserDto>> GetProjectOwnersAsync(IEnumerable<Guid> projectIds)
    {
        if (!_operationContextAccessor.OperationContext.UserContext.IsAdmin) //If user is admin, doesn't need to filter with requested projects
        {
            // For non-admins, the requested ids are narrowed to the projects they can access. For
            // example, a request for {A, B, C} with access to {B, D} leaves {B}.
            var userPermittedProjects = await GetProjectsAccessibleByCurrentUserAsync();
            projectIds = projectIds.Intersect(userPermittedProjects);
            if (!projectIds.Any())
            {
                // Returns without any RBAC or user lookup when nothing is left after the filter.
                return ImmutableDictionary<Guid, DirectoryUserDto>.Empty;
            }
        }
        return await InternalGetProjectOwnersAsync(projectIds);
    }

    public async Task<bool> IsProjectOwnerAsync(Guid projectId, Guid? identityProviderId = null)
    {
        var projectOwner = await InternalGetProjectOwnerAsync(projectId);
        // With no owner, null is compared with a Guid and the result is false.
        return projectOwner?.Identifier == (identityProviderId ?? IdentityProviderId);
    }

    public async Task DeleteByProjectIdAsync(Guid projectId)
    {
        var resourceUserRolesDto = new ResourceUserRoleDto { ResourceType = ObjectType.Project.ToString(), ResourceId = projectId, TenantId = TenantId };
        // Removes every user's and group's roles on the project, including the owner's.
        await RbacService.DeleteAllUserRolesForResource(resourceUserRolesDto);
    }

    public Task<IEnumerable<string>> GetUserPermissionsByProjectIdAsync(Guid projectId) => GetUserPermissionsByResourceIdAsync(projectId);

    /// <summary>
    /// An empty result yields a default KeyValuePair whose Value is null, which callers read as "no
    /// owner".
    /// </summary>
    private async Task<DirectoryUserDto?> InternalGetProjectOwnerAsync(Guid projectId) =>
        (await InternalGetProjectOwnersAsync(new[] { projectId })).FirstOrDefault().Value;

    private async Task<IDictionary<Guid, DirectoryUserDto>> InternalGetProjectOwnersAsync(IEnumerable<Guid> projectIds)
    {
        // A single RBAC query returns the owner-role assignments for all requested projects.
        var ownerRoles = await RbacService.GetEntitiesWithARoleAsync(projectIds, "Project Owner", ObjectType.Project.ToString());
        // Owners are fetched from the user service in one batch and keyed by identity provider id
        // for the join below.
        var users = (await UserService.GetMultipleUsersByIdentityProviderIdsAsync(ownerRoles.Select(po => po.UserOrGroupId)))
            .ToDictionary(u => u.IdentityProviderId);
        // Keyed by project id, so two owner entries for one project throw on the duplicate key. An
        // owner missing from the user results makes the indexer throw.
        return ownerRoles.ToDictionary(po => po.ResourceId, po => _mapper.Map<DirectoryUserDto>(users[po.UserOrGroupId]));
    }

    private ProjectPermissionDto MappingLogic(List<AllUsersResourceUserRoleResponseDto> resourcePermissionList, UserDto userInfo)
    {
        // Each entry in the list is one role of the same user. The first entry supplies the shared
        // fields, so the list must not be empty.
        var permissionDto = _mapper.Map<ProjectPermissionDto>(resourcePermissionList[0]);
        permissionDto.Roles = resourcePermissionList.Select(x => x.RoleName).ToArray();
        // LastUpdated is the latest Created time among the user's role entries.
        permissionDto.LastUpdated = resourcePermissionList.Select(x => x.Created).Max();
        permissionDto.User = _mapper.Map<DirectoryUserDto>(userInfo);
        // IsOwner is true when any of the user's roles is the owner role.
        permissionDto.IsOwner = resourcePermissionList.Select(x => x.RoleName).Contains("Project Owner");
        return permissionDto;
    }
}
