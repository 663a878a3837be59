/*
 * Shared authorization filter that returns 401 with a JSON error body unless the request is
 * allowed. Service-to-service calls and a disabled ProjectAuthorization feature flag skip the
 * check entirely. Otherwise the derived filter's IsUserAuthorizedToAccessResource decides. Derived
 * filters use IsUserOrgAdmin as a shortcut and GetProjectInformationAsync to load the project
 * named by the route value under the configured key.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

using Newtonsoft.Json.Linq;

using System.Net;

using UiPath.TestManagementHub.Common.Exceptions;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.Common.Validators;

using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.TestManagement.Security;

public abstract class AuthorizeBaseFilter : IAsyncAuthorizationFilter
{
    protected readonly string _objKey;
    protected readonly ObjectType _objectType;
    protected readonly IProjectPermissionService _projectPermissionService;

    private readonly IProjectService _projectService;
    private readonly IFeatureFlagService _featureFlagService;
    private readonly IOperationContextAccessor _operationContextAccessor;


    protected AuthorizeBaseFilter(ObjectType objectType,
                                 string objKey,
                                 IOperationContextAccessor operationContextAccessor,
                                 IProjectService projectService,
                                 IProjectPermissionService projectPermissionService,
                                 IFeatureFlagService featureFlagService)
    {
        _objKey = objKey;
        _objectType = objectType;
        _operationContextAccessor = operationContextAccessor;
        _projectService = projectService;
        _projectPermissionService = projectPermissionService;
        _featureFlagService = featureFlagService;
    }

    /// <summary>
    /// Reads the admin flag from the current operation's user context, so admin status is decided
    /// per request.
    /// </summary>
    protected bool IsUserOrgAdmin => _operationContextAccessor.OperationContext.UserContext.IsAdmin;


    public async Task OnAuthorizationAsync(AuthorizationFilterContext context)
    {
        // Both bypasses are evaluated before the virtual check, so no project lookup happens when
        // either one applies.
        var isAuthorized = _operationContextAccessor.OperationContext.IsInvokedFromS2sFlow ||
                           !_featureFlagService.IsEnabled(Feature.ProjectAuthorization);

        if (!isAuthorized)
        {
            isAuthorized = await IsUserAuthorizedToAccessResource(context);
        }

        if (isAuthorized)
        {
            return;
        }

        // The denial body pairs a message with an error code name, and setting context.Result
        // short-circuits the pipeline so the action does not run.
        var jsonObj = new JObject
        {
            { "message", ErrorCodes.No_Permission_To_Access_Project },
            { "errorCode", ApplicationErrorCode.NotPermittedUserGroup.ToString() }
        };

        context.Result = new ObjectResult(jsonObj) { StatusCode = (int)HttpStatusCode.Unauthorized };
    }

    protected async Task<ProjectDto> GetProjectInformationAsync(AuthorizationFilterContext context)
    {
        var objValue = GetRequestRouteKeyValueFromContext(context, _objKey);
        // Only the exact key "projectPrefix" looks the project up by prefix. The route value under
        // any other key must parse as a Guid, or the Guid constructor throws.
        var projectDto = _objKey.Equals("projectPrefix")
            ? await _projectService.GetByProjectPrefixAsync(objValue)
            : await _projectService.GetByIdAsync(new Guid(objValue));

        return projectDto;
    }

    private string GetRequestRouteKeyValueFromContext(AuthorizationFilterContext context, string key) =>
        context?.RouteData?.Values[key].ToString();

    /// <summary>
    /// Each derived filter implements this check, and returning false produces the 401 response.
    /// </summary>
    protected abstract Task<bool> IsUserAuthorizedToAccessResource(AuthorizationFilterContext context);

}
