using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Security;

namespace UiPath.TestManagementHub.WebApiCommon.Security;

/// <summary>
/// A Host-Compatible authorize attribute.
/// </summary>
/// <remarks>
/// While we are transitioning from the host JWT authentication layer to the one which is utilized by all of our services, we need to offer a way to differentiate the authentication layer.
/// Therefore, we do not allow Authorize attribute (which doesn't specify authentication schemes) to be used in endpoints which contain OAuthHostAuthorize.
/// In order to achieve this, we manually set the authentication schemes of the attribute to the host's authentication scheme - JWT_S2S.
///
/// Currently, Host only supports the S2S authentication scheme, so we set the policy to HOST_ACCESS_TOKEN.
/// </remarks>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = false)]
public sealed class OAuthHostAuthorizeAttribute : BaseOAuthAttribute
{
    /// <summary>
    /// Scopes go to the base attribute; only the HOST_ACCESS_TOKEN policy is fixed here, so any
    /// policy set on the base before this line is replaced.
    /// </summary>
    public OAuthHostAuthorizeAttribute(params string[] scopes)
        : base(scopes)
    {
        Policies = new List<string> { "HOST_ACCESS_TOKEN" }.AsReadOnly();
    }

    /// <summary>
    /// The setter ignores its value so callers cannot widen the attribute beyond JWT_S2S.
    /// </summary>
    public override string AuthenticationSchemes { get => "JWT_S2S"; set { /* no-op */ } }
}
