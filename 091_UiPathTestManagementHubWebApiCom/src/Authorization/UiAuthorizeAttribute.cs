using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.TestManagementHub.WebApiCommon.Authorization;

/// <summary>
/// This attribute is the one to be used by all other endpoints (that are NOT fastAPI). They authenticate differently
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
public sealed class UiAuthorizeAttribute : TypeFilterAttribute, IAuthorizeData
{
    /// <summary>
    /// Gets or sets the list of policies.
    /// </summary>
    public List<string> Policies { get; private set; }

    /// <summary>
    /// Defaults to false.
    /// </summary>
    public bool V1 { get; set; } = false;

    /// <summary>
    /// Creates a new instance of <see cref="UiAuthorizeAttribute"/> class.
    /// </summary>
    /// <param name="policies">The policies which this attribute applies.</param>
    public UiAuthorizeAttribute(params string[] policies) : base(typeof(UiAuthorizationFilter))
    {
        // Policies stay empty when the attribute is given none, so only the authentication check
        // applies.
        Policies = policies.ToList();
        // Passes this instance to the filter constructor so that UiAuthorizationFilter reads the
        // policies from it.
        Arguments = new object[] { this };
    }

    // Hard codes the Authentication schemes to Bearer token, cookie and own JWT
    string IAuthorizeData.AuthenticationSchemes { get => "Bearer,TMH.AUTH.COOKIE,JWT_OWN"; set { /*no-op*/ } }
    /// <summary>
    /// Explicit implementations keep Policy and Roles off the public surface; nothing here reads
    /// them.
    /// </summary>
    string IAuthorizeData.Policy { get; set; }
    string IAuthorizeData.Roles { get; set; }
}
