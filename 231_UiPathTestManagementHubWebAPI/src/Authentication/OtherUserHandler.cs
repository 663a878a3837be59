/*
 * Authorization handler that succeeds only when the route's "id" value and the caller's tm.uid
 * claim are both non-empty GUIDs and differ from each other.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.WebAPI.Authentication
{
    public class OtherUserHandler : AuthorizationHandler<OtherUserRequirement>
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        public OtherUserHandler(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor ?? throw new ArgumentNullException(nameof(httpContextAccessor));
        }

        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context,
            OtherUserRequirement requirement)
        {
            //Get Id of requested User
            var routeData = _httpContextAccessor.HttpContext.GetRouteData();
            // A route without an "id" value yields null here rather than throwing, and that counts
            // as no requested user.
            var requestedUserId = routeData?.Values["id"]?.ToString();

            //Make sure that the requesting User and the requested User are different
            var requestedUserIdGuid =
                !string.IsNullOrWhiteSpace(requestedUserId) ? Guid.Parse(requestedUserId) : default;

            var subClaim = context.User.Claims.FirstOrDefault(x => x.Type == "tm.uid");
            var requestingUserId = !string.IsNullOrWhiteSpace(subClaim?.Value) ? Guid.Parse(subClaim.Value) : default;

            // If the id is A and the claim is B, the handler succeeds. If they are equal, or
            // either side is missing, the requirement stays unmet without calling Fail, so another
            // handler may still satisfy it.
            if (requestedUserIdGuid != requestingUserId && requestedUserIdGuid != default &&
                requestingUserId != default)
            {
                context.Succeed(requirement);
            }

            return Task.CompletedTask;
        }
    }
}
