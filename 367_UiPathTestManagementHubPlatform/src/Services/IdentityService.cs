using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Platform.Abstractions.Clients;
using UiPath.TestManagementHub.Platform.Abstractions.DTOs.Identity;
using UiPath.TestManagementHub.Platform.Abstractions.Services;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Platform.Services;

/// <summary>
/// Directory lookups through the identity server client; resolved users are cached per account.
/// </summary>
public class IdentityService : IIdentityService
{
    public const string AdministratorsGroupName = "Administrators";

    private readonly IIdentityServerClient _identityServerClient;
    private readonly IPlatformCache _platformCache;

    public IdentityService(IIdentityServerClient identityServerClient, IPlatformCache platformCache)
    {
        _identityServerClient = identityServerClient ?? throw new ArgumentNullException(nameof(identityServerClient));
        _platformCache = platformCache ?? throw new ArgumentNullException(nameof(platformCache));
    }

    public ValueTask<DirectoryUserDto> ResolveUserAsync(Guid accountId, Guid userId) =>
        _platformCache.GetValueAsync($"Account_{accountId}_User_{userId}",
            () => _identityServerClient.ResolveUserAsync(accountId, userId));

    /// <summary>
    /// True when one of the user's directory groups is the account's administrators group.
    /// </summary>
    public async ValueTask<bool> IsInAdminstratorsAsync(Guid accountId, Guid userId)
    {
        var groups = await _identityServerClient.GetGroupMembershipAsync(accountId,
            new IdentityGroupMembershipRequest { UserId = userId.ToString() });
        return groups?.Any(g => string.Equals(g.Name, AdministratorsGroupName, StringComparison.OrdinalIgnoreCase)) == true;
    }
}
