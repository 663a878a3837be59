/*
 * Returns one user's recorded login attempts as an OData page. Callers can read their own attempts
 * without extra rights, but need the Users.View permission to read anyone else's. The permission
 * check runs first. Then the key and OData options go to the service, and the page is built from
 * its data and total count.
 */
namespace UiPath.Orchestrator.Web.Api.OData.Controllers;

using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Authorization;
using Application;
using Application.Dto.UserLoginAttempts;
using Application.Interfaces;
using Application.OData;
using DataContracts;
using Microsoft.AspNet.OData;
using Microsoft.AspNetCore.OData.Formatter;
using Microsoft.AspNetCore.OData.Query;
using Microsoft.AspNetCore.OData.Results;
using Swashbuckle.AspNetCore.Annotations;
using UiPath.Orchestrator.Web.Common.Authorization;
using UiPath.Orchestrator.Web.Common.Controllers;
using UiPath.Orchestrator.Web.Common.Extensions;

[OAuthAuthorize("OR.Users")]
public class UserLoginAttemptsController : BaseODataController
{
    private readonly IUserLoginAttemptsService _loginAttemptsService;
    private readonly IPermissionChecker _permissionChecker;

    public UserLoginAttemptsController(
        IUserLoginAttemptsService loginAttemptsService,
        IPermissionChecker permissionChecker)
    {
        _loginAttemptsService = loginAttemptsService;
        _permissionChecker = permissionChecker;
    }

    // Allow users to retrieve only their login attempts or require the permission to retrieve
    // the attempts of other users
    [Permissions(Scopes = AllowedScopes.All)]
    [Obsolete("This API is deprecated. Since we switched to access token authentication, user login attempts are no longer saved in Orchestrator. Only use it to retrieve historical data.")]
    [SwaggerResponse(200, Type = typeof(ODataValue<IEnumerable<UserLoginAttemptDto>>))]
    public async Task<PageResult<UserLoginAttemptDto>> Get([FromODataUri] long key, ODataQueryOptions<UserLoginAttemptDto> queryOptions)
    {
        // AbpSession.UserId is nullable, so a session with no user never equals the key and always
        // needs the check. For example, key 42 with session user 42 skips it; key 42 with session
        // user 7 does not.
        if (key != AbpSession.UserId)
        {
            // ABP's checker throws when the permission is missing, so the lookup below never runs
            // for such a caller.
            await _permissionChecker.AuthorizeAsync("Users.View");
        }

        // The key limits results to that user, and the wrapped options carry the client's filter,
        // order and paging.
        var result = await _loginAttemptsService.FindAllByUserIdAsync(key, new QueryOptions<UserLoginAttemptDto, long>(queryOptions));
        PreserveOdataExpandMembers(queryOptions, result.Data);
        // The page holds the returned rows and the service's total count, with no next-page link.
        return new PageResult<UserLoginAttemptDto>(result.Data, null, result.TotalEntitiesNumber);
    }
}
