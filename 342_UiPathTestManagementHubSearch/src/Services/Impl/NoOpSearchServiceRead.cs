/*
 * Stands in when search is unavailable: it reports the service as unavailable and streams no
 * results.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Search.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Search.Services.Impl;

public class NoOpSearchServiceRead : ISearchServiceRead
{
    public bool ServiceAvailable()
    {
        return false;
    }

    public async IAsyncEnumerable<SearchResultDto> SearchAsync(SearchRequest searchRequest, Guid projectId)
    {
        // Awaiting an already-completed task lets this method be an async iterator that ends at
        // once.
        await Task.CompletedTask;
        yield break;
    }

}
