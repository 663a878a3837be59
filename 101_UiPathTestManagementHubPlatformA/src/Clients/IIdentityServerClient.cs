/*
 * Declares the low-level identity server calls: resolving one directory user by account and user
 * id, and fetching group membership from a request that carries the user and group ids.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Platform.Abstractions.DTOs.Identity;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Platform.Abstractions.Clients
{
    public interface IIdentityServerClient
    {
        Task<DirectoryUserDto> ResolveUserAsync(Guid accountId, Guid userId);

        Task<IEnumerable<IdentityDirectoryGroupDto>> GetGroupMembershipAsync(Guid accountId, IdentityGroupMembershipRequest requestDto);
    }
}
