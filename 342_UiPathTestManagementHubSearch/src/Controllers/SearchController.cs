/*
 * Version-neutral, service-wide search endpoints under api/search. They report whether search is
 * available, whether an index rebuild is running and what the last rebuild was, and they can start
 * a rebuild. Reading the last rebuild and starting one carry an extra IsAdmin authorization
 * attribute on top of the class-level IsUser policy.
 */
using System.Net.Mime;
using Asp.Versioning;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Search.Abstractions.DTOs;
using UiPath.TestManagementHub.Search.Abstractions.Enums;
using UiPath.TestManagementHub.Search.Services;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;

namespace UiPath.TestManagementHub.Search.Controllers;

[ApiVersionNeutral]
[UiAuthorize("IsUser")]
[OAuthAuthorize("Forbidden")]
[Route("api/search")]
[ApiController]
[ProducesResponseType(400)]
[ProducesResponseType(401)]
[ProducesResponseType(500)]
[ApiExplorerSettings(IgnoreApi = true)]
[EndpointSeverity(Severity.Warning, true)]
public class SearchController : AuthorizableControllerBase<SearchController>
{
    private readonly ISearchServiceRead _searchServiceRead;
    private readonly IReindexService _reindexService;
    
    public SearchController(ISearchServiceRead searchServiceRead, ILogger<SearchController> logger, IReindexService reindexService) : base(logger)
    {
        _searchServiceRead = searchServiceRead ?? throw new ArgumentNullException(nameof(searchServiceRead));
        _reindexService = reindexService ?? throw new ArgumentNullException(nameof(reindexService));
    }
    
    [HttpGet("available")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [Produces(MediaTypeNames.Application.Json)]
    public ActionResult<bool> ServiceAvailable()
    {
        return Ok(_searchServiceRead.ServiceAvailable());
    }
    
    [HttpGet("rebuild/running")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [Produces(MediaTypeNames.Application.Json)]
    public ActionResult<bool> IsRebuilding()
    {
        return Ok(_reindexService.IsRebuilding());
    }
    
    [HttpGet("rebuild/last")]
    [UiAuthorize("IsAdmin")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [Produces(MediaTypeNames.Application.Json)]
    public async Task<ActionResult<SearchIndexDto?>> GetLastRebuild()
    {
        // When no rebuild is recorded the result is null, and ASP.NET Core's default formatters
        // send Ok(null) as the declared 204 No Content.
        var result = await _reindexService.GetLastRebuildAsync();
        return Ok(result);
    }
    
    [HttpPost("rebuild")]
    [UiAuthorize("IsAdmin")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public void RebuildIndex()
    {
        // The rebuild task is discarded instead of awaited. The request returns 200 at once while
        // the drop-and-rebuild carries on, and any failure in it never reaches this response.
        // Callers can poll rebuild/running to see whether it is still going.
        _ = _reindexService.RebuildIndexAsync(RebuildStrategy.DropAndRebuild);
    }
}
