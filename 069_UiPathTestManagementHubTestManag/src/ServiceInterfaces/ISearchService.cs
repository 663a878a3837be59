/*
 * Returns a list of search results for a free-text term, scoped to one project.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Search.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;

public interface ISearchService
{
    Task<List<SearchResultDto>> GetSearchResultsAsync(
        Guid projectId,
        string term);
}
