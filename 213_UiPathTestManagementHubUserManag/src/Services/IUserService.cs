/*
 * Declares the user read and update operations. These are single lookups by id, a paged listing
 * driven by a request model, batch lookups by internal ids or by identity-provider ids, full
 * update and partial patch, access requests, and collection of admin email addresses.
 */
using UiPath.TestManagementHub.Common.Paging;
using System.Collections.Generic;
using System.Threading.Tasks;
using System;
using UiPath.TestManagementHub.UserManagement.Abstractions.Commands;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.UserManagement.Abstractions.RequestModels;

namespace UiPath.TestManagementHub.UserManagement.Services;

public interface IUserService
{
    Task<UserDto> GetUserByIdAsync(Guid userId);
    Task<PagingModel<UserDto>> GetUsersAsync(UserRequestModel userRequestModel);
        
    Task<UserDto> UpdateAsync(UpdateUser updateUser);
    /// <summary>
    /// Unlike UpdateAsync, the patch returns no user, so a caller that needs the updated state must
    /// fetch it again.
    /// </summary>
    Task PatchAsync(PatchUser patchUser);
    Task<UserDto> RequestAccessAsync(Guid id);
    Task<IList<string>> GetAdminEmailAddressesAsync();
    Task<UserInfoDto> GetUserInfoByIdAsync(Guid id);
    Task<IEnumerable<UserDto>> GetMultipleUsersByIdentityProviderIdsAsync(IEnumerable<Guid> ids);

    Task<IEnumerable<UserDto>> GetMultipleUsersByIdsAsync(IEnumerable<Guid> ids);
}
