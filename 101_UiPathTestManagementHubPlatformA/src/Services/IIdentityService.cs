/*
 * Resolves a directory user and checks administrator membership within an account; the results are
 * ValueTasks, so each should be awaited only once.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Platform.Abstractions.Services
{
    public interface IIdentityService
    {
        ValueTask<DirectoryUserDto> ResolveUserAsync(Guid accountId, Guid userId);

        ValueTask<bool> IsInAdminstratorsAsync(Guid accountId, Guid userId);
    }
}
