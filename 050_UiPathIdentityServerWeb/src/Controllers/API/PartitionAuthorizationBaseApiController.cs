/*
 * Base for controllers that must check a caller's right to a partition before running an action.
 * Derived actions pass their work as a delegate; each AuthorizePartitionAsync overload evaluates a
 * policy with the partition's global Guid as the resource and invokes the delegate only on
 * success, otherwise returning 401 with a message. The int overload first looks up the partition
 * to get its Guid, and the Guid overloads use either a policy named by the caller or the fixed
 * PartitionValidation policy, optionally followed by a tenant full access or partition
 * administrator check.
 */
using System;
using System.Threading.Tasks;
using AutoMapper;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using UiPath.IdentityServer.Application.Services.Interfaces;

namespace UiPath.IdentityServer.Web.Controllers.API
{
    public class PartitionAuthorizationBaseApiController : BaseApiController
    {
        /// <summary>
        /// Exposed so derived controllers can look up partitions themselves; it is set only in the
        /// constructor.
        /// </summary>
        protected IPartitionService PartitionService { get; private set; }
        private readonly IAuthorizationService _authorizationService;

        public PartitionAuthorizationBaseApiController(
            IAuthorizationService authorizationService,
            IPartitionService partitionService,
            IMapper mapper) : base(mapper)
        {
            _authorizationService = authorizationService;
            PartitionService = partitionService;
        }

        protected async Task<ActionResult> AuthorizePartitionAsync(Func<Task<ActionResult>> function, int partitionId, bool groupMembershipUpdateAuthorization = false)
        {
            // Numeric ids are turned into the global Guid because the policies run against the
            // Guid; an id with no partition gives 400 and the delegate never runs.
            var dbPartition = await PartitionService.GetAsync(partitionId);

            if (dbPartition == null)
            {
                return BadRequest();
            }

            var result = await AuthorizePartitionAsync(function, dbPartition.GlobalId, groupMembershipUpdateAuthorization);

            return result;
        }

        protected async Task<ActionResult> AuthorizePartitionAsync(Func<Task<ActionResult>> function, Guid? partitionGlobalId, string policy)
        {
            // A null Guid is passed as Guid.Empty, so the policy always receives a Guid resource.
            var authorizationResult = await _authorizationService.AuthorizeAsync(User, partitionGlobalId ?? Guid.Empty, policy);

            if (authorizationResult.Succeeded)
            {
                return await function();
            }

            return Unauthorized($"You are not authorized to access the partition with id {partitionGlobalId}");
        }

        protected async Task<ActionResult> AuthorizePartitionAsync(Func<Task<ActionResult>> function, Guid? partitionGlobalId, bool groupMembershipUpdateAuthorization = false)
        {
            var authorizationResult = await AuthorizePartitionInternalAsync(partitionGlobalId);

            if (authorizationResult.Succeeded)
            {
                // The extra gate applies only when the flag is set: after partition validation
                // passes, the user must also satisfy one of the two policies checked by
                // CheckGroupMembershipUpdateRequirementAsync.
                if (groupMembershipUpdateAuthorization && !await CheckGroupMembershipUpdateRequirementAsync())
                {
                    return Unauthorized("Operation requires partition administrators membership.");
                }

                return await function();
            }

            return Unauthorized($"You are not authorized to access the partition with id {partitionGlobalId}");
        }

        /// <summary>
        /// Same flow as the Guid overload above, minus the extra gate, for work that needs no
        /// awaiting.
        /// </summary>
        protected async Task<ActionResult> AuthorizePartitionAsync(Func<ActionResult> function, Guid? partitionGlobalId)
        {
            var authorizationResult = await AuthorizePartitionInternalAsync(partitionGlobalId);

            if (authorizationResult.Succeeded)
            {
                return function();
            }

            return Unauthorized($"You are not authorized to access the partition with id {partitionGlobalId}");
        }

        private async Task<AuthorizationResult> AuthorizePartitionInternalAsync(Guid? partitionGlobalId)
        {
            var authorizationResult = await _authorizationService.AuthorizeAsync(User, partitionGlobalId ?? Guid.Empty, "PartitionValidation");
            return authorizationResult;
        }

        protected async Task<bool> CheckGroupMembershipUpdateRequirementAsync()
        {
            // Tenant full access is tried first, and the partition administrator policy only if
            // that fails, so either one is enough; unlike the partition checks, neither passes a
            // resource.
            var authResult = await _authorizationService.AuthorizeAsync(HttpContext.User, "TenantAuthorizationFullAccess");
            if (authResult.Succeeded)
            {
                return true;
            }

            authResult = await _authorizationService.AuthorizeAsync(HttpContext.User, "PartitionAdministrator");
            return authResult.Succeeded;
        }
    }
}
