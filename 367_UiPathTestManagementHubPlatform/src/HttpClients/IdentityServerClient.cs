using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Platform.Abstractions.Clients;
using UiPath.TestManagementHub.Platform.Abstractions.DTOs.Identity;
using UiPath.TestManagementHub.UserManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.Platform.HttpClients;

/// <summary>
/// The identity server's directory API: resolving a user of an account and the user's groups.
/// </summary>
public class IdentityServerClient : BaseTypedClient<IdentityServerClient>, IIdentityServerClient
{
    private readonly string _authority;

    public IdentityServerClient(HttpClient httpClient, ILogger<IdentityServerClient> logger,
        IOperationContextAccessor operationContextAccessor, IOptions<IdentityServerConfiguration> identityConfig)
        : base(httpClient, logger, operationContextAccessor)
    {
        _authority = identityConfig?.Value?.Authority?.TrimEnd('/');
    }

    public Task<DirectoryUserDto> ResolveUserAsync(Guid accountId, Guid userId) =>
        PostAsync<DirectoryUserDto>($"{_authority}/api/Directory/Resolve/{accountId}",
            new IdentityEntityResolveRequest { EntityId = userId, EntityType = "User" });

    public Task<IEnumerable<IdentityDirectoryGroupDto>> GetGroupMembershipAsync(Guid accountId, IdentityGroupMembershipRequest requestDto) =>
        PostAsync<IEnumerable<IdentityDirectoryGroupDto>>($"{_authority}/api/Directory/GroupMembership/{accountId}", requestDto);
}
