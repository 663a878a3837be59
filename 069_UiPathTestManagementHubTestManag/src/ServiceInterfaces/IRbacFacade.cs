/*
 * Puts role management and permission checks behind one asynchronous contract. It covers a
 * permission check against a resource key, paged role listing from a paging, sorting and search
 * request, and create, read, update, single and bulk delete of roles.
 */
using System;
using System.Threading.Tasks;
using UiPath.Platform.Rbac.DTOs;
using UiPath.TestManagementHub.Common.Paging;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

public interface IRbacFacade
{
    /// <summary>
    /// The task carries no result value, so callers learn only that it completed or failed.
    /// </summary>
    Task ValidatePermissions(Guid resourceKey, params string[] permissions);
    Task<PagingModel<RoleDto>> GetAllRolesAsync(
        PagingSortingSearchRequestModel requestModel);
    Task<RoleDto> GetByIdAsync(Guid id);
    Task<RoleDto> CreateRoleAsync(CreateRoleRequest createRoleRequest);
    Task DeleteRoleAsync(Guid id);
    Task BulkDeleteRoleAsync(BulkDeleteRequestDto bulkDeleteRequestDto);
    Task<RoleDto> UpdateRoleAsync(UpdateRoleRequest updateRoleRequest);
}
