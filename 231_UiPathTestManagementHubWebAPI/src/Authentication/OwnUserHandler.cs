/*
 * Authorization handler that succeeds only when the route's "id" value and the caller's tm.uid
 * claim parse to the same non-empty GUID.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace UiPath.TestManagementHub.WebAPI.Authentication
{
    public class OwnUserHandler : AuthorizationHandler<OwnUserRequirement>
    {
        private readonly IHttpContextAccessor _httpContextAccessor;

        public OwnUserHandler(IHttpContextAccessor httpContextAccessor)
        {
            _httpContextAccessor = httpContextAccessor ?? throw new ArgumentNullException(nameof(httpContextAccessor));
        }

        protected override Task HandleRequirementAsync(AuthorizationHandlerContext context,
            OwnUserRequirement requirement)
        {
            //Get Id of requested User
            var routeData = _httpContextAccessor.HttpContext.GetRouteData();
            // Missing route data or a missing "id" gives null here, which is treated as no
            // requested user.
            var requestedUserId = routeData?.Values["id"]?.ToString();

            //Make sure that the requesting User and the requested User are the same
            var requestedUserIdGuid =
                !string.IsNullOrWhiteSpace(requestedUserId) ? Guid.Parse(requestedUserId) : default;

            var subClaim = context.User.Claims.FirstOrDefault(x => x.Type == "tm.uid");
            var requestingUserId = !string.IsNullOrWhiteSpace(subClaim?.Value) ? Guid.Parse(subClaim.Value) : default;

            // Both checks against default are needed: if both sides were missing, they would
            // compare equal and succeed. A mismatch only leaves the requirement unmet.
            if (requestedUserIdGuid == requestingUserId && requestedUserIdGuid != default &&
                requestingUserId != default)
            {
                context.Succeed(requirement);
            }

            return Task.CompletedTask;
        }
    }
}
