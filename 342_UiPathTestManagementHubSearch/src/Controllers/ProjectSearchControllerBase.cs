/*
 * Shared search actions for project-scoped controllers. Both actions trim and escape the search
 * token, then read matching results for the project from ISearchServiceRead as an async stream.
 * SearchStreaming writes each result to the response as JSON as soon as it arrives. SearchComplete
 * collects every result and returns them as one list.
 */
using System.Net.Mime;
using System.Text;
using Lucene.Net.QueryParsers.Classic;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Search.Abstractions.DTOs;
using UiPath.TestManagementHub.Search.Services;
using UiPath.TestManagementHub.WebApiCommon.Attributes;
using UiPath.TestManagementHub.WebApiCommon.Authorization;
using UiPath.TestManagementHub.WebApiCommon.Controllers;

namespace UiPath.TestManagementHub.Search.Controllers;

[UiAuthorize("IsUser")]
[OAuthAuthorize("Forbidden")]
[ApiController]
[ProducesResponseType(StatusCodes.Status400BadRequest)]
[ProducesResponseType(StatusCodes.Status401Unauthorized)]
[ProducesResponseType(StatusCodes.Status500InternalServerError)]
[ApiExplorerSettings(IgnoreApi = true)]
[EndpointSeverity(Severity.Error, true)]
public abstract class ProjectSearchControllerBase : AuthorizableControllerBase<ProjectSearchControllerBase>
{
    private readonly ISearchServiceRead _searchServiceRead;
    
    protected ProjectSearchControllerBase(ISearchServiceRead searchServiceRead, ILogger<ProjectSearchControllerBase> logger) : base(logger)
    {
        _searchServiceRead = searchServiceRead ?? throw new ArgumentNullException(nameof(searchServiceRead));
    }
    
    [HttpGet("all")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [Produces(MediaTypeNames.Application.Json)]
    public async Task SearchStreaming([FromRoute] Guid projectId, [FromQuery] SearchRequest searchRequest)
    {
        //Sanitize user input before it reaches the search service
        searchRequest.SearchToken = SanitizeSearchToken(searchRequest.SearchToken);

        // Status and content type must be set before the first write, because ASP.NET Core sends
        // the headers when the body is first flushed and they cannot be changed after that.
        Response.StatusCode = StatusCodes.Status200OK;
        Response.ContentType = "text/event-stream";

        var searchEnumerable = _searchServiceRead.SearchAsync(searchRequest, projectId);
        await foreach (var searchResult in searchEnumerable)
        {
            // Each result is serialized, written and flushed on its own, so the client receives it
            // before the next one is produced. Each JSON object follows the previous one with
            // nothing written between them.
            var serializedData = JsonConvert.SerializeObject(searchResult);
            await Response.Body.WriteAsync(Encoding.UTF8.GetBytes(serializedData));
            await Response.Body.FlushAsync();
        }
        
        // The action returns a plain Task rather than a result object, so it finishes the response
        // itself.
        await Response.CompleteAsync();
    }
    
    [HttpGet("all/complete")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [Produces(MediaTypeNames.Application.Json)]
    public async Task<ActionResult<IEnumerable<SearchResultDto>>> SearchComplete([FromRoute] Guid projectId, [FromQuery] SearchRequest searchRequest)
    {
        //Sanitize user input before it reaches the search service
        searchRequest.SearchToken = SanitizeSearchToken(searchRequest.SearchToken);
        
        // Nothing is sent until the search stream ends, because every result is buffered here
        // first.
        var resultCollection = new List<SearchResultDto>();
        
        var searchEnumerable = _searchServiceRead.SearchAsync(searchRequest, projectId);
        await foreach (var searchResult in searchEnumerable)
        {
            resultCollection.Add(searchResult);
        }
        
        return Ok(resultCollection);
    }
    
    private string SanitizeSearchToken(string searchToken)
    {
        // Trim removes the outer whitespace, and Lucene's QueryParserBase.Escape then
        // backslash-escapes query syntax characters so they match literally. A null token throws
        // at this line.
        var sanitizedToken = QueryParserBase.Escape(searchToken.Trim());
        
        // Inner spaces are not escaped, so they become single-character wildcards. For example,
        // "login page" becomes "login?page", which is one term matching any one character between
        // the two words.
        return sanitizedToken.Replace(' ', '?');
    }
}
