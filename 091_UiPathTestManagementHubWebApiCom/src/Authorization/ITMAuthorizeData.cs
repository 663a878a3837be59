/*
 * Extends ASP.NET Core authorization data with lists of required policies and scopes.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Authorization;

namespace UiPath.TestManagementHub.WebApiCommon.Authorization;

public interface ITMAuthorizeData : IAuthorizeData
{
    public List<string> Policies { get; }
    public List<string> Scopes { get; }
}
