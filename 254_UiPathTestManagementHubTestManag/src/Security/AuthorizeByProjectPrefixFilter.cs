/*
 * Checks RBAC permissions on the project named by the projectPrefix route value. The base
 * RbacFilter gets a validation request for the Project resource type with the required
 * permissions. This class supplies the project id as the resource key by looking the prefix up
 * through the project service.
 */
using UiPath.Platform.Rbac;
using UiPath.Platform.Rbac.DTOs;
using UiPath.Platform.Rbac.Security;
using UiPath.Platform.Rbac.Services;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Filters;
using System;
using System.Threading.Tasks;
using UiPath.Platform.Rbac.Enums;

namespace UiPath.TestManagementHub.TestManagement.Security;

public class AuthorizeByProjectPrefixFilter : RbacFilter
{
    private readonly IProjectService _projectService;

    public AuthorizeByProjectPrefixFilter(string[] permissions, IProjectService projectService, IRbacContext rbacContext, AccessValidatorResolver accessValidatorResolver) : base(new RbacValidationRequest{ResourceType = ObjectType.Project.ToString(), ResourceKeySource = ResourceKeySource.Route, ResourceKeyName = "projectPrefix", Permissions = permissions }, rbacContext, accessValidatorResolver)
    {
        _projectService = projectService;
    }

        
    protected override async Task<Guid> GetResourceKey(AuthorizationFilterContext context)
    {
        var projectPrefix = context.RouteData.Values["projectPrefix"]?.ToString();
        // A missing or empty prefix yields Guid.Empty without a lookup. Otherwise the project
        // found for the prefix supplies its Id.
        return string.IsNullOrEmpty(projectPrefix) ? Guid.Empty : (await _projectService.GetByProjectPrefixAsync(projectPrefix)).Id;
    }
}
