/*
 * Answers two questions about a project by id: whether it no longer exists in the database, and
 * whether authorization is enabled for it. Each answer is kept in its own in-memory cache keyed by
 * project id. On a cache miss, the provider creates a short-lived DI scope to resolve the scoped
 * database context or project service for that one lookup, since it holds only a scope factory.
 * The prefix-based authorization lookup bypasses both caches and queries on every call.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Services;
using UiPath.TestManagementHub.TestManagement.Abstractions.Services;
using UiPath.TestManagementHub.TestManagement.Domain;
using UiPath.TestManagementHub.TestManagement.Persistence;
using UiPath.TestManagementHub.WebApiCommon.Service;

namespace UiPath.TestManagementHub.TestManagement.Services.Impl;

public class ProjectStatusProvider : IProjectStatusProvider
{
    private readonly IServiceScopeFactory _serviceScopeFactory;
    /// <summary>
    /// Deleted-status entries drop after ten minutes without a read. Together with the one-hour
    /// absolute limit, no entry outlives an hour, however often it is read.
    /// </summary>
    private readonly TimeSpan slidingExpiration = TimeSpan.FromMinutes(10);
    private readonly TimeSpan absoluteExpiration = TimeSpan.FromHours(1);
    /// <summary>
    /// Only entries recording that authorization is disabled use this expiry; enabled entries get
    /// no expiry at all.
    /// </summary>
    private readonly TimeSpan absoluteExpirationProjAuthEnabled = TimeSpan.FromMinutes(5);
    private readonly MemoryCache _cache = new MemoryCache(new MemoryCacheOptions());
    /// <summary>
    /// Kept apart from _cache because both caches use the same Guid project id as key; a single
    /// cache would let one bool answer overwrite the other.
    /// </summary>
    private readonly MemoryCache _projectAuthEnabledCache = new MemoryCache(new MemoryCacheOptions());
    public ProjectStatusProvider(IServiceScopeFactory serviceScopeFactory)
    {
        _serviceScopeFactory = serviceScopeFactory ?? throw new ArgumentNullException(nameof(serviceScopeFactory));
    }

    /*This assumes project will never be undeleted. If project can be undeleted, then cache invalidation may be required */
    public async ValueTask<bool> IsProjectDeleted(Guid projectId)
    {
        // A cached false means the project was found; a cached true means no row matched.
        if (_cache.TryGetValue(projectId, out bool isDeleted))
        {
            return isDeleted;
        }

        // Disposing the scope at the end of the block releases the scoped context resolved inside
        // it.
        using (IServiceScope scope = _serviceScopeFactory.CreateScope())
        {
            var contextProvider = scope.ServiceProvider.GetRequiredService<IDbContextProvider<TestManagementDbContext>>();

            // AnyAsync returns false when no project has this id, so the negation yields true for
            // a missing project.
            isDeleted = !await contextProvider.GetDbContext().Projects.AnyAsync(p => p.Id == projectId);

            // Both outcomes are cached, so a project found missing keeps reporting true until its
            // entry expires.
            _cache.Set(projectId, isDeleted, new MemoryCacheEntryOptions
            {
                SlidingExpiration = slidingExpiration,
                AbsoluteExpirationRelativeToNow = absoluteExpiration
            });
        }

        return isDeleted;
    }

    public async ValueTask<bool> IsAuthorizationEnabled(Guid projectId)
    {
        if (_projectAuthEnabledCache.TryGetValue(projectId, out bool isAuthorizationEnabled))
        {
            return isAuthorizationEnabled;
        }

        using (IServiceScope scope = _serviceScopeFactory.CreateScope())
        {
            var projectService = scope.ServiceProvider.GetRequiredService<IProjectService>();

            isAuthorizationEnabled = (await projectService.GetByIdAsync(projectId)).IsAuthorizationEnabled;

            // NeverRemove exempts enabled entries from eviction under memory pressure, and no
            // expiry is set on them, so they stay for the provider's lifetime.
            MemoryCacheEntryOptions cacheEntryOptions =
                isAuthorizationEnabled == false ?
                new()
                {
                    AbsoluteExpirationRelativeToNow = absoluteExpirationProjAuthEnabled // auth permissions turned off - valid for only 5 mins
                }
                :
                new()
                {
                    Priority = CacheItemPriority.NeverRemove // auth permissions turned on cannot be turned off again - valid forever
                };

            _projectAuthEnabledCache.Set(projectId, isAuthorizationEnabled, cacheEntryOptions);
        }

        return isAuthorizationEnabled;
    }

    /// <summary>
    /// Nothing is cached here, so each call costs one scope and one project-service query.
    /// </summary>
    public async ValueTask<bool> IsAuthorizationEnabled(string projectPrefix)
    {
        using var scope = _serviceScopeFactory.CreateScope();

        var projectService = scope.ServiceProvider.GetRequiredService<IProjectService>();

        return (await projectService.GetByProjectPrefixAsync(projectPrefix)).IsAuthorizationEnabled;
    }
}
