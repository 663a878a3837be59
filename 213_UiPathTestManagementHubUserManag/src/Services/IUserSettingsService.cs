/*
 * Declares per-user settings operations keyed by user id: read, create, full update, partial patch
 * and an existence check.
 */
using UiPath.TestManagementHub.UserManagement.Abstractions.Commands;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using System.Threading.Tasks;
using System;

namespace UiPath.TestManagementHub.UserManagement.Services;

public interface IUserSettingsService
{
    Task<UserDataDto> GetByUserIdAsync(Guid userId);
    Task<UserDataDto> UpdateAsync(UpdateUserData updateUserSettings);
    Task<UserDataDto> CreateAsync(CreateUserData createUserSettings);
    Task PatchAsync(PatchUserData patchUserSettings);
    /// <summary>
    /// Reports whether settings exist for the user, which a caller can test before choosing
    /// CreateAsync or UpdateAsync.
    /// </summary>
    Task<bool> CheckIfUserSettingsExistAsync(Guid userId);
}
