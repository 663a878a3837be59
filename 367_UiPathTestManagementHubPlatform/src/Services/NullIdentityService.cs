/*
 * Stub identity service that reports no user as an administrator of any account; resolving a user
 * is unsupported and throws NotImplementedException.
 */
using System.Security.Claims;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Platform.Abstractions.Clients;
using UiPath.TestManagementHub.Platform.Abstractions.Services;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Platform.Services
{
    public class NullIdentityService : IIdentityService
    {
        public ValueTask<DirectoryUserDto> ResolveUserAsync(Guid accountId, Guid userId)
            => throw new NotImplementedException();
        public async ValueTask<bool> IsInAdminstratorsAsync(Guid accountId, Guid userId)
            => false;
    }
}
