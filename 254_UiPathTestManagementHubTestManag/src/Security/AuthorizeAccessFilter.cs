/*
 * Grants access to a project route when the caller is an org admin, when the project has
 * authorization turned off, or when the permission service reports the project accessible. The
 * base filter runs this check only when the ProjectAuthorization flag is on and the call is not
 * service-to-service.
 */
using Microsoft.AspNetCore.Mvc.Filters;

using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.TestManagement.Security;

public class AuthorizeAccessFilter : AuthorizeBaseFilter
{
    public AuthorizeAccessFilter(ObjectType objectType,
                                 string objKey,
                                 IOperationContextAccessor operationContextAccessor,
                                 IProjectService projectService,
                                 IProjectPermissionService projectPermissionService, 
                                 IFeatureFlagService featureFlagService)
        :base(objectType, objKey, operationContextAccessor,projectService, projectPermissionService, featureFlagService)
    {
    }

    protected override async Task<bool> IsUserAuthorizedToAccessResource(AuthorizationFilterContext context)
    {
        switch (_objectType)
        {
            case ObjectType.Project:
                if (IsUserOrgAdmin) return true;
                var projectDto = await GetProjectInformationAsync(context);
                // An unknown project denies access instead of throwing.
                if (projectDto == null) return false;
                // A project with authorization disabled is open to any caller who reaches this
                // point.
                if (!(projectDto.IsAuthorizationEnabled)) return true;
                if (await _projectPermissionService.IsProjectAccessible(projectDto.Id))  return true;
                break;

        }
        // Every object type other than Project, and every failed project check, is denied.
        return false;
    }
}
