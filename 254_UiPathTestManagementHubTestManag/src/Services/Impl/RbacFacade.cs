/*
 * Enforces project-level permissions for the current caller and manages custom roles through the
 * roles service. ValidatePermissions returns early for admins, for service-to-service calls and
 * for projects whose authorization is off; otherwise it asks an access validator and throws a
 * forbidden exception on denial. Create and update both run the requested permissions through
 * ValidateAndAddReadPermissions. That helper deduplicates them, rejects any that are not
 * project-scoped or are reserved, and appends the read permissions. Static role ids cannot be
 * deleted or updated. Role listing filters, sorts and pages entirely in memory.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.Extensions.Options;
using UiPath.Platform.Rbac;
using UiPath.Platform.Rbac.DTOs;
using UiPath.Platform.Rbac.Services;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.Extensions;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.Common.Validators;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public class RbacFacade : IRbacFacade
{
    private readonly AccessValidatorResolver _accessValidatorResolver;
    private readonly IRbacContext _rbacContext;
    private readonly IOperationContextAccessor _operationContextAccessor;
    private readonly IProjectStatusProvider _projectStatusProvider;
    private readonly IRolesService _rolesService;
    private readonly IMapper _mapper;
    private readonly ApplicationConfiguration _appConf;

    public RbacFacade(IRbacContext rbacContext,
        IOperationContextAccessor operationContextAccessor,
        AccessValidatorResolver accessValidatorResolver,
        IProjectStatusProvider projectStatusProvider,
        IRolesService rolesService,
        IMapper mapper,
        IOptions<ApplicationConfiguration> applicationConfiguration)
    {
        _rbacContext = rbacContext;
        _operationContextAccessor = operationContextAccessor;
        _accessValidatorResolver = accessValidatorResolver;
        _projectStatusProvider = projectStatusProvider;
        _rolesService = rolesService;
        _mapper = mapper;
        _appConf = applicationConfiguration.Value;
    }

    public async Task ValidatePermissions(Guid resourceKey,
        params string[] permissions)
    {
        // The admin and service-to-service checks come first and are cheap; the project status
        // lookup after them may reach the database on a cache miss. A null UserContext counts as
        // non-admin.
        if ((_operationContextAccessor.OperationContext.UserContext?.IsAdmin ?? false)
            || _operationContextAccessor.OperationContext.IsInvokedFromS2sFlow
            || !await _projectStatusProvider.IsAuthorizationEnabled(resourceKey))
        {
            return;
        }

        // The resource is typed as Project and keyed by resourceKey, the same id used for the
        // authorization-enabled lookup above, so callers pass a project id.
        var resourceUserDto = new ResourceUserDto
        {
            ResourceType = ObjectType.Project.ToString(),
            ResourceId = resourceKey,
            UserOrGroupId = _rbacContext.UserId,
            TenantId = _rbacContext.TenantId
        };

        // The resolver is called with true, and the result checks the whole permissions array in a
        // single call.
        var hasAnyPermissionsValidator = _accessValidatorResolver(true);

        if (await hasAnyPermissionsValidator.CanUserAccessResourceAsync(resourceUserDto, permissions))
        {
            return;
        }

        throw new CustomForbiddenException(ApplicationErrorCode.Error_No_Permission,
            ErrorCodes.No_Permission_To_Perform_Operation);
    }

    public async Task<PagingModel<RoleDto>> GetAllRolesAsync(PagingSortingSearchRequestModel requestModel)
    {
        // Every role is loaded first; search, sort and paging then run over that in-memory
        // sequence.
        var allRolesList = await _rolesService.GetAllRoles();

        if (!string.IsNullOrWhiteSpace(requestModel.Search))
        {
            // Case-insensitive prefix match: a search of "te" keeps "Tester" and "TEAM" but not
            // "Site".
            allRolesList = allRolesList.Where(role => role.Name
                .StartsWith(requestModel.Search, StringComparison.InvariantCultureIgnoreCase));
        }

        if (!string.IsNullOrWhiteSpace(requestModel.OrderBy))
        {
            // AsQueryable wraps the in-memory list so the sorting helper can take its string
            // OrderBy.
            allRolesList = SortingModel.Sort(allRolesList.AsQueryable(), requestModel.OrderBy);
        }

        // Paging runs after filtering and sorting, so Top and Skip count only the matching roles
        // in their sorted order.
        return PagingModel<RoleDto>.PagingSkipTake(_mapper,
            allRolesList,
            requestModel.Top,
            requestModel.Skip);
    }

    public async Task<RoleDto> GetByIdAsync(Guid id)
    {
        return await _rolesService.GetByIdAsync(id);
    }

    public async Task<RoleDto> CreateRoleAsync(CreateRoleRequest createRoleRequest)
    {
        // The name is checked before permission validation, so an empty name is reported even when
        // the permissions are also invalid.
        if (createRoleRequest.Name.IsNullOrWhiteSpace())
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.Error_Operation_Invalid,
                ErrorCodes.Validation_RoleName_Cannot_Be_Empty);
        }

        // The normalized set replaces the request's permissions before mapping, so the stored role
        // always carries the read permissions.
        createRoleRequest.Permissions = ValidateAndAddReadPermissions(createRoleRequest.Permissions.ToArray());

        // Uniqueness is checked per name within the request's resource type.
        if (await _rolesService.CheckRoleNameExistAsync(createRoleRequest.Name,
                createRoleRequest.ResourceType.ToString()))
        {
            throw new CustomDuplicateUniqueConstraintException(
                string.Format(CultureInfo.InvariantCulture, ErrorCodes.Validation_RoleName_Duplicated_Not_Allowed, createRoleRequest.Name));
        }

        return await _rolesService.CreateRoleAsync(_mapper.Map<RoleDto>(createRoleRequest));
    }

    public async Task DeleteRoleAsync(Guid id)
    {
        if (RbacRoleNameConstants.StaticRoleIds.Contains(id))
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.Error_Operation_Invalid,
                ErrorCodes.InvalidOperation_StaticRoles_CannotBeDeleted);
        }

        await _rolesService.DeleteRoleAsync(id);
    }

    public async Task BulkDeleteRoleAsync(BulkDeleteRequestDto bulkDeleteRequestDto)
    {
        // Count limits from configuration are checked first; an empty or oversized id list fails
        // before any static-role check.
        _appConf.ValidateBulkOperation(bulkDeleteRequestDto.Ids, ErrorCodes.Validation_BulkOperation_No_Role_Specified, ErrorCodes.Validation_BulkOperation_Max_Role_Count);

        // A single static id in the batch rejects the whole request, so no role in it is deleted.
        if (bulkDeleteRequestDto.Ids.Any(x => RbacRoleNameConstants.StaticRoleIds.Contains(x)))
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.Error_Operation_Invalid,
                ErrorCodes.InvalidOperation_StaticRoles_CannotBeDeleted);
        }

        await _rolesService.BulkDeleteRoleAsync(bulkDeleteRequestDto.Ids);
    }

    public async Task<RoleDto> UpdateRoleAsync(UpdateRoleRequest updateRoleRequest)
    {
        if (RbacRoleNameConstants.StaticRoleIds.Contains(updateRoleRequest.Id))
        {
            throw new CustomInvalidOperationException(ApplicationErrorCode.Error_Operation_Invalid,
                ErrorCodes.InvalidOperation_StaticRoles_CannotBeEdited);
        }

        updateRoleRequest.Permissions = ValidateAndAddReadPermissions(updateRoleRequest.Permissions.ToArray());

        return await _rolesService.UpdateRoleAsync(_mapper.Map<UpdateRoleRequestDto>(updateRoleRequest));
    }

    private static IEnumerable<string> ValidateAndAddReadPermissions(string[] permissions)
    {
        // Duplicates are removed first, so a repeated permission cannot affect the checks that
        // follow.
        permissions = permissions.Distinct().ToArray();

        // Any permission outside the project-scoped list fails this check, e.g. ["Project.Edit",
        // "Bogus"] fails because of "Bogus".
        if (permissions.Except(RbacPermissionNameConstants.ProjectScopedPermissions).Any())
        {
            throw new CustomInvalidOperationException(
                ApplicationErrorCode.Error_Operation_Invalid,
                ErrorCodes.InvalidOperation_Invalid_Permission);
        }

        // These names pass the scoped-list check when they belong to that list, but are still
        // refused for custom roles.
        string[] unwantedPermissions = ["Project.Edit", "Project.Delete", "ProjectSettings.CRUD"];

        if (unwantedPermissions.Any(x => permissions.Contains(x)))
        {
            throw new CustomInvalidOperationException(
                ApplicationErrorCode.Error_Operation_Invalid,
                string.Format(CultureInfo.InvariantCulture, ErrorCodes.InvalidOperation_Permission_Cannot_Be_Assigned, unwantedPermissions.First(p=> permissions.Contains(p))));
        }

        // Union keeps the requested permissions first, then adds each read permission not already
        // present, without duplicates. The result is lazy and is enumerated when the caller reads
        // it.
        return permissions
            .Union(RbacPermissionNameConstants.ProjectScopedReadPermissions);
    }
}
