/*
 * Base class for OAuth attributes. Each attribute records its required scopes and runs
 * OAuthAuthorizationFilter, which TypeFilterAttribute instantiates.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using UiPath.TestManagementHub.WebApiCommon.Authorization;

namespace UiPath.TestManagementHub.WebApiCommon.Security;

public abstract class BaseOAuthAttribute : TypeFilterAttribute, IAuthorizeData
{
    protected BaseOAuthAttribute(params string[] scopes) : base(typeof(OAuthAuthorizationFilter))
    {
        Scopes = scopes.ToList();
        // The attribute passes itself as the filter's constructor argument, which gives the filter
        // its Scopes and authorization settings.
        Arguments = new object[] { this };
    }

    public abstract string AuthenticationSchemes { get; set; }
    public string Policy { get; set; }
    public string Roles { get; set; }
    public IReadOnlyList<string> Policies { get; protected init; }

    public IReadOnlyList<string> Scopes { get; }
}
