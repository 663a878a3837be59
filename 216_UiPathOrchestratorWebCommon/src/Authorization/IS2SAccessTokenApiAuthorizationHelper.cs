using System.Collections.Generic;
using System.Security.Claims;
using Microsoft.AspNetCore.Mvc.Filters;

namespace UiPath.Orchestrator.Web.Common.Authorization;

/// <summary>
/// Checks service-to-service tokens, either from a user, HTTP method and attributes passed in
/// directly, or from an MVC authorization filter context.
/// </summary>
public interface IS2SAccessTokenApiAuthorizationHelper
{
    void Authorize(ClaimsPrincipal user, string httpMethod, IEnumerable<IS2SAuthorizeAttribute> s2sAttributes);

    void Authorize(AuthorizationFilterContext context);
}
