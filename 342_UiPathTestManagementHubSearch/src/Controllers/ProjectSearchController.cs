/*
 * Serves the project search endpoints under API version 2.0 on a route scoped by project id. All
 * request handling comes from ProjectSearchControllerBase.
 */
using Asp.Versioning;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Search.Services;

namespace UiPath.TestManagementHub.Search.Controllers;

[ApiVersion("2.0")]
[Route("api/v{version:apiVersion}/{projectId}/search/project")]
public class ProjectSearchController : ProjectSearchControllerBase
{
    public ProjectSearchController(ISearchServiceRead searchServiceRead, ILogger<ProjectSearchController> logger)
        : base(searchServiceRead, logger)
    {
    }
}
