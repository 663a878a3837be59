/*
 * Asks the identity server which of the given groups a user belongs to, for the current account,
 * and returns the matching group identifiers. Failed calls and empty input both give an empty
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UiPath.Platform.Rbac.Services;
using UiPath.Platform.Rbac.Services.DTOs;

namespace UiPath.Platform.Rbac.Services.Impl;

internal class RbacIdentityService : IRbacIdentityService
{
    private readonly IRbacContext _rbacContext;
    private readonly IHttpClientWrapper _httpClientWrapper;
    private readonly ILogger<RbacIdentityService> _logger;

    public RbacIdentityService(IHttpClientWrapper httpClientWrapper, IHttpClientFactory httpClientFactory, IRbacContext rbacContext, ILogger<RbacIdentityService> logger)
    {
        _rbacContext = rbacContext;
        _logger = logger;
        _httpClientWrapper = httpClientWrapper;
        // Binds the injected wrapper to the named client from the context before any request goes
        // through it.
        _httpClientWrapper.Initialize(httpClientFactory.CreateClient(rbacContext.IdentityServerClientName));
    }

    public async Task<IEnumerable<Guid>> GetGroupMembershipAsync(Guid userId, IEnumerable<Guid> groupIds)
    {
        // Only a non-null empty list returns early. For a null list, ?.Any() gives null, which is
        // not false, so the request is sent with null group ids.
        if (groupIds?.Any() == false)
        {
            return Enumerable.Empty<Guid>();
        }

        var command = new MembershipCommand()
        {
            UserId = userId,
            GroupIds = groupIds,
        };
        string url = $"{_rbacContext.IdentityServerBaseUrl}/api/Directory/GroupMembership/{_rbacContext.AccountId}";

        try
        {
            var result = await _httpClientWrapper.PostAsync<IEnumerable<DirectoryGroupDto>>(url, command);
            // If the response is null, Select throws, and the catch below turns that into an empty
            // result.
            return result.Select(dg => dg.Identifier);
        }
        catch (Exception ex)
        {
            // Every exception is logged with its message and swallowed, so callers cannot tell a
            // failure from having no memberships.
            _logger.LogError(ex, ex.Message);
            return Enumerable.Empty<Guid>();
        }
    }
}
