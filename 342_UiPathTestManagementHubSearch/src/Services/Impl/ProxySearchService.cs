/*
 * Implements read-side search by forwarding each request to a proxied search service and
 * re-yielding its results as an async stream; ServiceAvailable always returns true.
 */
using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.Search.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

namespace UiPath.TestManagementHub.Search.Services.Impl;

public class ProxySearchService : ISearchServiceRead
{
    private readonly IServiceProxy<ISearchService> _searchService;

    public ProxySearchService(IServiceProxy<ISearchService> searchService)
    {
        _searchService = searchService;
    }

    public bool ServiceAvailable()
    {
        return true;
    }

    public async IAsyncEnumerable<SearchResultDto> SearchAsync(SearchRequest searchRequest, Guid projectId)
    {
        // The whole result collection is awaited before the first item is yielded; the query sent
        // is the token plus a trailing asterisk, so "login" becomes "login*".
        var test = await _searchService.Service.GetSearchResultsAsync(projectId, GetSearchTerm(searchRequest));

        foreach (var VARIABLE in test)
        {
            yield return VARIABLE;
        }

    }

    private string GetSearchTerm(SearchRequest request) =>
        $"{request.SearchToken}*";

}
