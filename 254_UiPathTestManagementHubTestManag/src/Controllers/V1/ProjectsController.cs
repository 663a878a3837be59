/*
 * Serves the deprecated version 1.0 project listing endpoints, both of them read-only and both
 * delegating to IProjectService. GetProjects binds paging, sorting and search from the query
 * string. The legacy search, at the absolute route /api/Project/search, takes paging and sorting
 * plus a separate search_token. Each converts the service's paging model with AsPagingResponse
 * before returning 200.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using UiPath.TestManagementHub.Common;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.DTOs;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using UiPath.TestManagementHub.Common.Sorting;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
using UiPath.TestManagementHub.WebApiCommon;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Controllers;
using UiPath.TestManagementHub.WebApiCommon.Authorization;

namespace UiPath.TestManagementHub.TestManagement.Controllers.V1;

/// <summary>
/// Marked Obsolete and deprecated as version 1.0, with LowCritical endpoint severity. Access
/// requires the IsUser UI policy and the TM.Projects OAuth scope.
/// </summary>
[UiAuthorize("IsUser")]
[OAuthAuthorize("TM.Projects")]
[ApiVersion("1.0", Deprecated = true)]
[Route("api/[controller]")]
[ApiController]
[Obsolete]
[EndpointSeverity(TestManagementHub.Common.Enums.Severity.LowCritical, true)]
public class ProjectsController(ILogger<ProjectsController> logger, IProjectService projectService)
    : AuthorizableControllerBase<ProjectsController>(logger)
{
    private readonly IProjectService _projectService = projectService;
    
    /// <summary>
    /// Searches by  projects
    /// </summary>
    /// <response code="200">Ok</response>
    [HttpGet]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    [StudioUsage]
    public async Task<ActionResult<PagingModelDto<ProjectDto>>> GetProjects([FromQuery] PagingSortingSearchRequestModel projectsQuery)
    {
        var pagingModel = await _projectService.GetProjectsAsync(projectsQuery);
        return Ok(pagingModel.AsPagingResponse());
    }
    
    /// <summary>
    /// Searches by  projects
    /// </summary>
    /// <response code="200">Ok</response>
    [HttpGet("/api/Project/search")]
    [Produces("application/json")]
    [ProducesResponseType(200)]
    [StudioUsage]
    public async Task<ActionResult<PagingModelDto<ProjectLegacyDto>>> GetAllProjectsPagedAndSortedWithSearch([FromQuery] PagingAndSortingRequestModel requestModel, string search_token)
    {
        // The token is trimmed before the search, so " abc " searches for "abc". A missing token
        // stays null through the ?. operator rather than throwing.
        var pagingModel = await _projectService.GetPagedAndSortedWithSearch(requestModel, search_token?.Trim());
        return Ok(pagingModel.AsPagingResponse());
    }
}
