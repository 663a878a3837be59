/*
 * Restricts a project route to org admins and project owners, loading the project from route data
 * through the base filter. Unlike the access filter, a missing project or one with authorization
 * disabled denies every caller who is not an admin, so only owners of projects with authorization
 * enabled get through.
 */
using Microsoft.AspNetCore.Mvc.Filters;

using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.FeatureFlags;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
using UiPath.TestManagementHub.TestManagement.Services;
using UiPath.TestManagementHub.WebApiCommon;

namespace UiPath.TestManagementHub.TestManagement.Security;

public class AuthorizeAdminOrOwnerFilter : AuthorizeBaseFilter
{
    public AuthorizeAdminOrOwnerFilter(ObjectType objectType,
                                       string objKey,
                                       IOperationContextAccessor operationContextAccessor,
                                       IProjectService projectService,
                                       IProjectPermissionService projectPermissionService,
                                       IFeatureFlagService featureFlagService)
        :base(objectType, objKey, operationContextAccessor, projectService, projectPermissionService, featureFlagService)
    {
    }

    protected override async Task<bool> IsUserAuthorizedToAccessResource(AuthorizationFilterContext context)
    {
        switch (_objectType)
        {
            case ObjectType.Project:
                // Admins pass before any project lookup, so they succeed even for an unknown
                // project key.
                if (IsUserOrgAdmin) return true;
                var projectDto = await GetProjectInformationAsync(context);
                if (projectDto == null || !projectDto.IsAuthorizationEnabled) return false;
                // A caller who is not the owner leaves the switch and is denied.
                if (await _projectPermissionService.IsProjectOwnerAsync(projectDto.Id))  return true;
                break;
        }
        // Every object type other than Project is denied.
        return false;
    }
}
