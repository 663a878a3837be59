/*
 * Manages role assignments for users on one kind of resource through an RBAC service, and each
 * derived class fixes which resource type that is. Assigning roles first creates local user
 * records for directory users the local user store does not know yet. It then adds only the roles
 * each user lacks and collects errors per user instead of failing the whole batch. Editing deletes
 * all of a user's assignments on the resource and adds the requested roles again, between creating
 * a unit of work and completing it. Listing joins RBAC rows with local user details, filters them
 * by search text, maps each user through a caller-supplied function, then sorts and pages the
 * result.
 */
using AutoMapper;
using FluentValidation.Validators;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.Platform.Rbac;
using UiPath.Platform.Rbac.DTOs;
using UiPath.Platform.Rbac.Exceptions;
using UiPath.Platform.Rbac.Services;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Helper;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSorting;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Common.Validators;
using static UiPath.TestManagementHub.Common.Validators.ErrorCodes;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Helper;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.UserManagement.Abstractions.Commands;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.UserManagement.Domain;
using UiPath.TestManagementHub.UserManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

/// <summary>
/// TDto is the per-user row that GetUserListWithRolesAsync builds through the caller's mapping
/// function.
/// </summary>
public abstract class PermissionService<TDto> : BaseEntityWithIdService<TestManagementDbContext, UserEntity, TDto> where TDto : PermissionBaseDto
{
    private readonly ApplicationConfiguration _appConf;
    private readonly IRolesService _rolesService;
    private readonly IRbacContext _rbacContext;
    protected IUserService UserService { get; }
    protected IServiceScopeFactory ServiceScopeFactory { get; }
    protected IRbacService RbacService { get; }
    /// <summary>
    /// Assumes the operation context carries a tenant key, because unlike IdentityProviderId this
    /// property has no fallback value.
    /// </summary>
    protected Guid TenantId => _operationContextAccessor.OperationContext.TenantKey!.Value;
    protected Guid IdentityProviderId => _operationContextAccessor.OperationContext?.UserContext?.IdentityProviderId ?? Guid.Empty;

    /// <summary>
    /// The signed-in user of the operation, if any.
    /// </summary>
    protected Guid? CurrentUserId => _operationContextAccessor.OperationContext?.UserContext?.UserId;
    /// <summary>
    /// Set by derived classes; it scopes every RBAC request and role lookup in this class.
    /// </summary>
    public abstract string ResourceType { get; }

    /// <summary>
    /// Resolves its collaborators from the service provider so that derived classes pass only three
    /// arguments; the scope factory is kept for creating scopes later.
    /// </summary>
    protected PermissionService(IDbContextProvider<TestManagementDbContext> dbContextProvider, IServiceUtilities serviceUtilities, IServiceProvider serviceProvider) : base(dbContextProvider, serviceUtilities)
    {
        _appConf = serviceProvider.GetRequiredService<IOptions<ApplicationConfiguration>>().Value;
        _rbacContext = serviceProvider.GetRequiredService<IRbacContext>();
        _rolesService = serviceProvider.GetRequiredService<IRolesService>();
        UserService = serviceProvider.GetRequiredService<IUserService>();
        RbacService = serviceProvider.GetRequiredService<IRbacService>();
        ServiceScopeFactory = serviceProvider.GetRequiredService<IServiceScopeFactory>();
    }

    /// <summary>
    /// Returns a map from directory user identifier to error message for the users whose role
    /// assignment failed; an empty map means every user got their roles.
    /// </summary>
    public async Task<IDictionary<Guid, String>> AssignRolesAsync(AssignRolesToUsersRequestBase roleAssignmentRequest, Guid resourceId)
    {
        var directoryUsers = roleAssignmentRequest.DirectoryUsers.Distinct();

        // Checks the batch size against application configuration before any user is created or
        // any role is changed.
        _appConf.ValidateBulkOperation(directoryUsers, ErrorCodes.Validation_BulkOperation_No_UserOrGroup_Specified, ErrorCodes.Validation_BulkOperation_Max_UserOrGroup_Count);
        var response = new Dictionary<Guid, string>();

        // Get all existing users who match the user from the given user list
        var tmhExistingMatchingUsers = await UserService.GetMultipleUsersByIdentityProviderIdsAsync(directoryUsers.Select(x => x.Identifier));
        // A hash set makes each membership check in the filter below a constant-time lookup.
        var tmhExistingUserIdentityProviderIds = tmhExistingMatchingUsers.Select(x => x.IdentityProviderId).ToHashSet();
        // Get list of the users that do not exist in TMH.
        var newUsers = directoryUsers.Where(user => !tmhExistingUserIdentityProviderIds.Contains(user.Identifier));

        // Create users that do not exist
        await CreateUsersAsync(newUsers);

        // Each user gets an RBAC lookup of its own, so only missing roles are sent. For example,
        // if the request holds roles A and B and the user already has B, then rolesToAdd is A
        // alone; if the user has both, the array is empty and AddRoles makes no call.
        foreach (var directoryUser in directoryUsers)
        {
            var alreadyAssignedRolesData = await RbacService.GetAllUsersAndGroupsByResourceAndUserOrGroupIdAsync(new ResourceUserRoleDto()
            {
                ResourceType = this.ResourceType,
                ResourceId = resourceId,
                UserOrGroupId = directoryUser.Identifier,
                TenantId = TenantId
            });

            var alreadyAssignedRoles = alreadyAssignedRolesData.Select(r => r.RoleName);
            var rolesToAdd = roleAssignmentRequest.RoleNames.Except(alreadyAssignedRoles).ToArray();
            // any roles remaining => add them
            try
            {
                await AddRoles(rolesToAdd, directoryUser, resourceId);
            }
            catch (Exception exception)
            {
                // A failure for one user is recorded and the loop moves on to the next user. The
                // inner exception's message is preferred when there is one.
                response.Add(directoryUser.Identifier, exception.InnerException?.Message ?? exception.Message);
            }
        }
        return response;
    }

    /// <summary>
    /// Creates each user through an IUserAuthService from a new scope, retrying as ShouldRetry
    /// decides. An exception that survives the retries propagates out of AssignRolesAsync before
    /// any role is assigned, because this call sits outside the per-user try block.
    /// </summary>
    private async Task CreateUsersAsync(IEnumerable<DirectoryUserDto> directoryUsers)
    {
        using var scope = ServiceScopeFactory.CreateScope();
        var userAuthService = scope.ServiceProvider.GetRequiredService<IUserAuthService>();
        foreach (var directoryUser in directoryUsers)
        {
            // The mapped command carries the current operation context, so the user is created for
            // the same tenant and caller.
            var createUserCommand = _mapper.Map<CreateUser>(directoryUser).UseCommandContext(_operationContextAccessor);
            // make sure identity server issuer is sent as source, so we can use it for creating system credentials user
            createUserCommand.Source = _rbacContext.IdentityServerBaseUrl;

            await Retry.IfThrowsAsync(() => userAuthService.CreateUserFromIdentityProviderAsync(createUserCommand), _logger!, ShouldRetry);
        }
    }

    /// <summary>
    /// Replaces a user's roles on the resource. An empty RoleNames list leaves the user with no
    /// roles, because the delete runs and AddRoles then skips its call.
    /// </summary>
    public async Task EditUserRolesAsync(EditRolesUserRequestBase editRoleAssignmentRequest, Guid resourceId)
    {
        var roleNameAssignments = editRoleAssignmentRequest.RoleNames.ToArray();

        try
        {
            using var scope = ServiceScopeFactory.CreateScope();
            // The unit of work comes from a new scope rather than from this service's own database
            // context.
            var unitOfWorkProvider = scope.ServiceProvider.GetRequiredService<Scheduler.Core.Transactions.IUnitOfWorkProvider>();

            using var unitOfWork = unitOfWorkProvider.Create();

            // Delete existing roles
            DeleteResourceUserDto[] resourceUserPermissions =
            {
                new()
                {
                    ResourceType = ResourceType,
                    ResourceId = resourceId,
                    UserOrGroupId = editRoleAssignmentRequest.DirectoryUser.Identifier,
                    TenantId = TenantId
                }
            };
            // Removes every role the user holds on this resource, whatever the new list contains.
            await RbacService.BulkDeleteUserFromResourceAsync(resourceUserPermissions);

            // Add new roles
            await AddRoles(roleNameAssignments, editRoleAssignmentRequest.DirectoryUser, resourceId);

            // Reached only when both the delete and the add have succeeded.
            await unitOfWork.CompleteAsync();
        }
        catch (RbacRecordNotFoundException)
        {
            // RbacRecordNotFoundException passes through unchanged, so callers can tell it apart
            // from the generic failure below.
            throw;
        }
        catch (Exception ex)
        {
            _logger!.LogError(ex, "Failed to edit role assignments for user {UserIdentifier}.", editRoleAssignmentRequest.DirectoryUser.Identifier);
            // Every other exception is logged with the user's identifier and replaced by a
            // RoleAssignmentException, so the original exception reaches only the log.
            throw new RoleAssignmentException(ApplicationErrorCode.Role_Edit_Failure, ErrorCodes.Role_Edit_Failure_Message);
        }
    }

    /// <summary>
    /// The size check runs on the raw id list, before duplicates are removed and before
    /// filterPredicate runs. Ids the predicate rejects are skipped without any error.
    /// </summary>
    public async Task DeletePermissionsAsync(DeletePermissionsRequestBase deletePermissionsRequest, Guid resourceId, Func<Guid, bool> filterPredicate)
    {
        _appConf.ValidateBulkOperation(deletePermissionsRequest.UserOrGroupIds, ErrorCodes.Validation_BulkOperation_No_UserOrGroup_Specified, ErrorCodes.Validation_BulkOperation_Max_UserOrGroup_Count);

        var deleteEntityPermissions = deletePermissionsRequest.UserOrGroupIds.Distinct().Where(filterPredicate).Select(userOrGroupId => new DeleteResourceUserDto
        {
            ResourceType = ResourceType,
            ResourceId = resourceId,
            UserOrGroupId = userOrGroupId,
            TenantId = TenantId
        });
        await RbacService.BulkDeleteUserFromResourceAsync(deleteEntityPermissions);
    }

    /// <summary>
    /// Returns only the roles defined for this service's ResourceType.
    /// </summary>
    public Task<IEnumerable<RoleDto>> GetAllRolesAsync() => _rolesService.GetAllRoles(ResourceType);

    /// <summary>
    /// It calls the RBAC service to get all the users which have been assigned any test management with the specific resource, then it will call TMH user services to get users detail and do the mapping logic.
    /// </summary>
    /// <param name="resourceId">Test Resource Id</param>
    /// <param name="mappingLogic">Mapping logic</param>
    /// <param name="requestModel">User list request</param>
    public async Task<PagingModel<TDto>> GetUserListWithRolesAsync(Guid resourceId, PagingSortingSearchRequestModel requestModel, Func<List<AllUsersResourceUserRoleResponseDto>, UserDto, TDto> mappingLogic)
    {
        var users = await RbacService.GetAllUsersAndGroupsForResourceAsync(new ResourceUserRoleDto()
        {
            ResourceType = ResourceType,
            ResourceId = resourceId,
            TenantId = TenantId
        });

        var userIds = users.Select(x => x.UserOrGroupId);

        // Local details are fetched for every RBAC row's id at once; ids with no local user simply
        // return nothing for that id.
        var usersData = await UserService.GetMultipleUsersByIdentityProviderIdsAsync(userIds.ToList());
        // A user is kept when the search is blank, or when either helper check passes on
        // "FirstName LastName" or on the email.
        var filteredUserData = usersData.Where(x => !(!string.IsNullOrWhiteSpace(requestModel.Search) &&
                                                      !RolesAndPermissionsHelper.IsSearchStartingWith(
                                                          $"{x.FirstName} {x.LastName}", requestModel.Search) &&
                                                      !RolesAndPermissionsHelper.IsSearchStartingWith(x.Email,
                                                          requestModel.Search)));

        // Keyed by identity provider id. RBAC rows with no matching local user, including users
        // removed by the search, are dropped by the next line.
        var usersInfoMap = filteredUserData.ToDictionary(x => x.IdentityProviderId);
        var filteredUsers = users.Where(x => usersInfoMap.ContainsKey(x.UserOrGroupId));

        // One list per user holds all of that user's role rows. Each group has at least one row,
        // so its first row's id identifies the user below.
        var groupedByUserAndResource = filteredUsers.GroupBy(x => x.UserOrGroupId)
            .Select(x => x.ToList())
            .ToList();

        var result = new List<TDto>();

        foreach (var userRoleDetails in groupedByUserAndResource)
        {
            var userInfo = mappingLogic(userRoleDetails, usersInfoMap[userRoleDetails[0].UserOrGroupId]);
            result.Add(userInfo);
        }

        // Sorts only when OrderBy is given; otherwise the order follows the grouping order of the
        // RBAC rows.
        if (!string.IsNullOrWhiteSpace(requestModel.OrderBy))
        {
            result = RolesAndPermissionsHelper.SortResponse(requestModel.OrderBy, result);
        }

        // Skip and take run in memory on the fully built list.
        return PagingModel<TDto>.PagingSkipTake(_mapper, result, requestModel.Top, requestModel.Skip);
    }

    /// <summary>
    /// Returns the permissions of the calling user, found by IdentityProviderId, on the given
    /// resource.
    /// </summary>
    public async Task<IEnumerable<string>> GetUserPermissionsByResourceIdAsync(Guid resourceId)
    {
        var resourceUserRolesDto = new ResourceUserDto
        {
            ResourceType = this.ResourceType,
            ResourceId = resourceId,
            UserOrGroupId = IdentityProviderId,
            TenantId = TenantId
        };

        return await RbacService.GetUserPermissions(resourceUserRolesDto);
    }

    /// <summary>
    /// Add RBAC roles for passed user on present resource
    /// </summary>
    private async Task AddRoles(String[] rolesToAdd, DirectoryUserDto directoryUser, Guid resourceId)
    {
        #region Local Functions

        // This local function captures the arguments so that Retry can call it again. Created and
        // Updated are read from the clock on each attempt.
        async Task AddRolesAsync()
        {
            var createResourceUserRolesRequestDto = new CreateResourceUserRolesRequestDto
            {
                ResourceType = this.ResourceType,
                ResourceId = resourceId,
                RoleNames = rolesToAdd,
                Created = DateTime.UtcNow,
                CreatedBy = this.IdentityProviderId,
                UserOrGroupId = directoryUser.Identifier,
                TenantId = TenantId,
                UserType = directoryUser.ObjectType,
                Updated = DateTime.UtcNow,
                UpdatedBy = this.IdentityProviderId
            };

            await RbacService.CreateUserRolesForResourceAsync(createResourceUserRolesRequestDto);
        }

        #endregion

        // An empty role array sends nothing to RBAC.
        if (rolesToAdd.Any())
        {
            await Retry.IfThrowsAsync(AddRolesAsync, _logger!, ShouldRetry);
        }
    }
}
