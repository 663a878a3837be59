/*
 * Authorization handler for a partition-id resource. An authenticated user passes when the
 * partition is their master partition or when they hold any of the requirement's scopes.
 */
using Microsoft.AspNetCore.Authorization;
using System;
using System.Linq;
using System.Threading.Tasks;
using UiPath.IdentityServer.Web.Extensions.Utils;

namespace UiPath.IdentityServer.Web.Application.Authorization
{
    public class PartitionAuthorizationHandler : AuthorizationHandler<ScopeRequirement, Guid>
    {
        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, 
            ScopeRequirement requirement,
            Guid partitionGlobalId)
        {
            if (context.User?.Identity?.IsAuthenticated == true)
            {
                var userPartitionGlobalId = context.User.GetMasterPartitionId();
                // A master partition match succeeds without looking at scopes.
                if (userPartitionGlobalId == partitionGlobalId)
                {
                    context.Succeed(requirement);
                    return Task.CompletedTask;
                }

                // Each scope claim is tested on its own, so one claim value found in the required
                // set is enough.
                var scopeClaim = context.User.Claims
                    .FirstOrDefault(claim => claim.Type == "scope" &&
                        requirement.RequiredScope.Contains(claim.Value));
                if (scopeClaim != null)
                {
                    context.Succeed(requirement);
                    return Task.CompletedTask;
                }
            }

            return Task.CompletedTask;
        }
    }
}
