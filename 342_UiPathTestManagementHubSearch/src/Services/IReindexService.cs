/*
 * Contract for starting an index rebuild with a chosen strategy, checking whether one is running,
 * and fetching the last one.
 */
using UiPath.TestManagementHub.Search.Abstractions.DTOs;
using UiPath.TestManagementHub.Search.Abstractions.Enums;

namespace UiPath.TestManagementHub.Search.Services;

public interface IReindexService
{
    Task RebuildIndexAsync(RebuildStrategy rebuildStrategy);
    
    bool IsRebuilding();
    
    Task<SearchIndexDto?> GetLastRebuildAsync();
}
