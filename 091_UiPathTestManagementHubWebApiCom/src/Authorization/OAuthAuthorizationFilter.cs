/*
 * Binds the base authorization filter to a BaseOAuthAttribute and marks itself as the OAuth
 * variant. It reads schemes, policies and scopes from that attribute, so the base class checks S2S
 * and Bearer callers and enforces their scopes.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Security;

namespace UiPath.TestManagementHub.WebApiCommon.Authorization;

public class OAuthAuthorizationFilter : AuthorizationFilterBase
{
    private readonly BaseOAuthAttribute _attribute;

    public OAuthAuthorizationFilter(BaseOAuthAttribute attribute, IAuthorizationService authorization)
        : base(authorization)
    {
        _attribute = attribute;
    }

    public override bool IsOAuthFilter => true;
    /// <summary>
    /// The schemes are read through the IAuthorizeData interface of the attribute.
    /// </summary>
    public override string AuthenticationSchemes => ((IAuthorizeData)_attribute).AuthenticationSchemes;
    public override IReadOnlyList<string> Policies => _attribute.Policies;
    public override IReadOnlyList<string> Scopes => _attribute.Scopes;
}
