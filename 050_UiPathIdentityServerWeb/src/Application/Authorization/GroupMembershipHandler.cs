/*
 * Authorization handler that succeeds only for an authenticated user whose id is a GUID and who
 * belongs to every group listed in the requirement.
 */
using Microsoft.AspNetCore.Authorization;
using System;
using System.Threading.Tasks;
using UiPath.IdentityServer.Application.Services;
using UiPath.IdentityServer.Infrastructure.Repositories;

namespace UiPath.IdentityServer.Web.Application.Authorization
{
    public class GroupMembershipHandler : AuthorizationHandler<GroupMembershipRequirement>
    {
        private readonly IUserGroupStore _userGroupStore;

        public GroupMembershipHandler(IUserGroupStore userGroupService)
        {
            _userGroupStore = userGroupService;
        }

        protected override async Task HandleRequirementAsync(AuthorizationHandlerContext context,
            GroupMembershipRequirement requirement)
        {
            if (context.User.Identity?.IsAuthenticated ?? false)
            {
                // Uses the standard name identifier claim and falls back to sub when that claim is
                // absent.
                string userId = context.User.FindFirst(c => c.Type == "http://schemas.xmlsoap.org/ws/2005/05/identity/claims/nameidentifier")?.Value
                         ?? context.User.FindFirst(c => c.Type == "sub")?.Value;

                // A missing or non-GUID id skips the store lookup. Fail is never called, so the
                // requirement only stays unmet and another handler may still succeed.
                if (Guid.TryParse(userId, out var idUser) &&
                    await _userGroupStore.IsUserMemberInAllGroupsAsync(idUser, requirement.RequiredGroups, CancellationTokenProvider.Current))
                {
                    context.Succeed(requirement);
                }
            }
        }
    }
}
