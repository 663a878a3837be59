using UiPath.TestManagementHub.Search.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Search.Services;

public interface ISearchServiceRead
{
    /// <summary>
    /// Determines if the service is available for search or background indexing
    /// </summary>
    /// <returns>An instance of <see cref="bool"/></returns>
    bool ServiceAvailable();
    
    /// <summary>
    /// Returns the enumerable collection of results matching query.
    /// </summary>
    /// <param name="searchRequest">Query in form <see cref="SearchRequest"/> to be processed.</param>
    /// <param name="projectId">ID of a target TestManagement project</param>
    /// <returns>An async enumerable collection of <see cref="SearchResultDto"/> records.</returns>
    IAsyncEnumerable<SearchResultDto> SearchAsync(SearchRequest searchRequest, Guid projectId);

}
