/*
 * Stands in for reindexing when there is no local index: rebuilds finish at once, nothing is ever
 * rebuilding, and the last rebuild is an empty DTO.
 */
using System.Threading.Tasks;
using UiPath.TestManagementHub.Search.Abstractions.DTOs;
using UiPath.TestManagementHub.Search.Abstractions.Enums;

namespace UiPath.TestManagementHub.Search.Services.Impl;

public class NoOpReindexService : IReindexService
{
    public Task RebuildIndexAsync(RebuildStrategy rebuildStrategy) => Task.CompletedTask;

    public bool IsRebuilding() => false;

    public Task<SearchIndexDto> GetLastRebuildAsync() => Task.FromResult(new SearchIndexDto());
}
