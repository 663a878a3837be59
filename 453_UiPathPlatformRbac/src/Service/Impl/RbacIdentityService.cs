/*
 * Asks the identity server which of a given set of groups a user belongs to. It posts the user id
 * and group ids to a per-account directory endpoint through the wrapper. The constructor binds the
 * wrapper to a named client from the factory. Any failure of the call is logged and treated as no
 * membership.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using UiPath.Platform.Rbac.Service.DTOs;

namespace UiPath.Platform.Rbac.Service.Impl
{
    internal class RbacIdentityService : IRbacIdentityService
    {
        private readonly IRbacContext _rbacContext;
        private readonly IHttpClientWrapper _httpClientWrapper;
        private readonly ILogger<RbacIdentityService> _logger;

        public RbacIdentityService(
            IHttpClientWrapper httpClientWrapper,
            IHttpClientFactory httpClientFactory,
            IRbacContext rbacContext,
            ILogger<RbacIdentityService> logger)
        {
            _rbacContext = rbacContext;
            _logger = logger;
            _httpClientWrapper = httpClientWrapper;
            _httpClientWrapper.Initialize(httpClientFactory.CreateClient(rbacContext.IdentityServerClientName));
        }

        public async Task<IEnumerable<Guid>> GetGroupMembershipAsync(Guid userId, IEnumerable<Guid> groupIds)
        {
            // An empty list returns without a request. A null list gives null here, not false, so
            // it goes on and is sent in the payload.
            if (groupIds?.Any() == false)
            {
                return Enumerable.Empty<Guid>();
            }

            MembershipCommand payload = new MembershipCommand
            {
                UserId = userId,
                GroupIds = groupIds
            };

            var requestUri = $"{_rbacContext.IdentityServerBaseUrl}/api/Directory/GroupMembership/{_rbacContext.AccountId}";

            try
            {
                var directoryGroups = await _httpClientWrapper.PostAsync<IEnumerable<DirectoryGroupDto>>(requestUri, payload);
                return directoryGroups.Select(dg => dg.Identifier);
            }
            catch(Exception ex)
            {
                // Every error is swallowed here, including a failed status or a null response that
                // makes Select throw. Callers therefore see an empty result and grant no
                // group-based access.
                _logger.LogError(ex, ex.Message);
                return Enumerable.Empty<Guid>();
            }         
        }
    }
}
