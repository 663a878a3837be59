using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Security;
using UiPath.TestManagementHub.WebApiCommon.Security;

namespace UiPath.TestManagementHub.WebApiCommon.Authorization;

/// <summary>
/// This attribute is the one to be used by fastAPI endpoints. It accepts user and s2s tokens and enforces the scopes given in the parameters
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
public sealed class OAuthAuthorizeAttribute : BaseOAuthAttribute
{
    /// <summary>
    /// Scopes go to the base attribute; this attribute always requires the ACCESS_TOKEN policy.
    /// </summary>
    public OAuthAuthorizeAttribute(params string[] scopes) : base(scopes)
    {
        Policies = new List<string> { "ACCESS_TOKEN" }.AsReadOnly();
    }

    /// <summary>
    /// Accepts both user Bearer tokens and S2S tokens; the setter ignores its value.
    /// </summary>
    public override string AuthenticationSchemes { get => "Bearer,JWT_S2S"; set { /* no-op */ } }
}
