using Microsoft.EntityFrameworkCore;
using UiPath.TestManagementHub.Common.Domain;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Search.Abstractions.DTOs;
using UiPath.TestManagementHub.TestManagement.Abstractions.ServiceInterfaces;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

/// <summary>
/// Searches one project's searchable entities in the database with the filters that the search
/// query provider builds, one query per entity type.
/// </summary>
public class SqlServerSearchService : ISearchService
{
    private static readonly System.Reflection.MethodInfo SearchEntityMethod = typeof(SqlServerSearchService)
        .GetMethod(nameof(SearchEntityAsync), System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

    private readonly IDbContextProvider<TestManagementDbContext> _dbContextProvider;
    private readonly ISearchQueryProvider _searchQueryProvider;

    public SqlServerSearchService(IDbContextProvider<TestManagementDbContext> dbContextProvider, ISearchQueryProvider searchQueryProvider)
    {
        _dbContextProvider = dbContextProvider ?? throw new ArgumentNullException(nameof(dbContextProvider));
        _searchQueryProvider = searchQueryProvider ?? throw new ArgumentNullException(nameof(searchQueryProvider));
    }

    public async Task<List<SearchResultDto>> GetSearchResultsAsync(Guid projectId, string term)
    {
        var results = new List<SearchResultDto>();
        foreach (var (entity, objectType) in _searchQueryProvider.SearchableEntities)
        {
            var search = (Task<List<SearchResultDto>>)SearchEntityMethod.MakeGenericMethod(entity).Invoke(this, new object[] { projectId, term, objectType });
            results.AddRange(await search);
        }

        return results;
    }

    private Task<List<SearchResultDto>> SearchEntityAsync<T>(Guid projectId, string term, ObjectType objectType) where T : class, ISearchableEntity
        => _dbContextProvider.GetDbContext().Set<T>()
            .Where(entity => entity.ProjectId == projectId)
            .Where(_searchQueryProvider.GetFilterLambda<T>(term))
            .Select(entity => new SearchResultDto
            {
                Id = entity.Id,
                ProjectId = entity.ProjectId,
                ObjKey = entity.ObjKey,
                Name = entity.Name,
                ObjType = objectType
            })
            .ToListAsync();
}
