/*
 * Binds the base authorization filter to UiAuthorizeAttribute as the non-OAuth variant. It takes
 * schemes and policies from the attribute and returns null scopes, so the base runs only policy
 * checks, and only for callers without a JWT_S2S identity.
 */
using Microsoft.AspNetCore.Authorization;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.WebApiCommon.Authorization;

public class UiAuthorizationFilter : AuthorizationFilterBase
{
    private readonly UiAuthorizeAttribute _attribute;

    public UiAuthorizationFilter(UiAuthorizeAttribute attribute, IAuthorizationService authorization)
        : base(authorization)
    {
        _attribute = attribute;
    }

    public override bool IsOAuthFilter => false;
    public override string AuthenticationSchemes => ((IAuthorizeData)_attribute).AuthenticationSchemes;
    public override IReadOnlyList<string> Policies => _attribute.Policies;
    public override IReadOnlyList<string> Scopes => null;
}
