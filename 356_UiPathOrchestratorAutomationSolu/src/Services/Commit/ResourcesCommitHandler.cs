/*
 * Commits resources folder by folder. The interface entry point expands a folder key into folder
 * ids through the hierarchy cache. Inside one unit of work it asks the subclass for entity ids
 * grouped by folder, then calls the subclass's typed HandleAsync once per group. Each of those
 * calls runs with both the session and the unit of work scoped to that group's folder.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Abp.Domain.Uow;
using UiPath.Orchestrator.Application.Interfaces;
using UiPath.Orchestrator.Core.Caching;
using UiPath.Orchestrator.Core.Extensions;

namespace UiPath.Orchestrator.AutomationSolutions.Core.Services.Commit;

public abstract class ResourcesCommitHandler<TPrimaryKey> : IResourcesCommitHandler
{
    private readonly IFoldersHierarchyCache _foldersHierarchyCache;
    private readonly IUnitOfWorkManager _unitOfWorkManager;
    private readonly IUiSession _session;

    public ResourcesCommitHandler(IFoldersHierarchyCache foldersHierarchyCache,
        IUnitOfWorkManager unitOfWorkManager, IUiSession session)
    {
        _foldersHierarchyCache = foldersHierarchyCache;
        _unitOfWorkManager = unitOfWorkManager;
        _session = session;
    }

    async Task IResourcesCommitHandler.HandleAsync(Guid folderKey)
    {
        var folderIds = await _foldersHierarchyCache.GetAsync(folderKey);

        // The lookup and every per-folder call share this single unit of work.
        await _unitOfWorkManager.WithUnitOfWorkAsync(async uow =>
        {
            IDictionary<long, IEnumerable<TPrimaryKey>> queueIdsByFolder;
            // Organization-unit filters are off only for the lookup, so entities in every listed
            // folder are visible at once; disposal restores the filters before any per-folder
            // work.
            using (uow.DisableOrganizationUnitFilters())
            {
                queueIdsByFolder = await GetEntityIdsFromFoldersAsync(folderIds);
            }

            foreach (var queueIdsPerFolder in queueIdsByFolder)
            {
                // Both the session and the unit of work switch to this folder, so the subclass's
                // work runs in its scope; each is restored when its using block ends.
                using (_session.UseOrganizationUnit(queueIdsPerFolder.Key))
                using (uow.SetOrganizationUnitId(queueIdsPerFolder.Key))
                {
                    await HandleAsync(queueIdsPerFolder.Value);
                }
            }
        });
    }

    /// <summary>
    /// Receives only the ids belonging to the current folder, for example folder 7's ids while
    /// scope 7 is active.
    /// </summary>
    protected abstract Task HandleAsync(IEnumerable<TPrimaryKey> solutionResourcesIds);

    protected abstract Task<IDictionary<long, IEnumerable<TPrimaryKey>>> GetEntityIdsFromFoldersAsync(
        IList<long> folderIds);
}
