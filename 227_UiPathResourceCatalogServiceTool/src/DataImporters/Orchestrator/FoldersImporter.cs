/*
 * Synchronises the Resource Catalog folder table with the folders read from every Orchestrator
 * database. ImportAsync first loads both sides as dictionaries keyed by folder Key, leaving out
 * tenants flagged as duplicated. It then runs three phases over disjoint key sets: keys only in
 * the catalog are deleted, keys on both sides are updated where they differ, and keys only in
 * Orchestrator are inserted. All phases share the caller's EntitiesDbContext and write through
 * ExecuteInBatchesAsync.
 */
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.ResourceCatalogService.Core;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework;

namespace UiPath.ResourceCatalogService.Tools.Core.DataImporters.Orchestrator;

public class FoldersImporter : BaseOrchestratorImporter
{
    public FoldersImporter(IList<string> orchestratorConnectionStrings, BulkConfig bulkConfig, int batchSize) : base(
        orchestratorConnectionStrings, bulkConfig, batchSize)
    {
    }

    /// <summary>
    /// duplicatedTenants is removed from both sides, so folders of those tenants are never deleted,
    /// updated or added here.
    /// </summary>
    public async Task ImportAsync(EntitiesDbContext tagsDbContext, HashSet<Guid> duplicatedTenants)
    {
        var orchFolders = await LoggingHelpers.TimedExecution(Logger, "Orchestrator: Get folders", async () =>
        {
            return await GetOrchestratorsFoldersAsync(duplicatedTenants);
        });

        var rcsFolders = await LoggingHelpers.TimedExecution(Logger, "ResourceCatalog: Get folders", async () =>
        {
            var folders = await GetResourceCatalogFoldersAsync(tagsDbContext);
            // The catalog side is filtered here as well; otherwise folders of duplicated tenants
            // would be missing from orchFolders and the delete phase would remove them.
            return folders
                .Where(x => !duplicatedTenants.Contains(x.Value.TenantKey))
                .ToDictionary(x => x.Key, x => x.Value);
        });

        // Every phase works from the same two dictionaries loaded above, so a folder changed in
        // Orchestrator after loading is not seen until the next run.
        await LoggingHelpers.TimedExecution(Logger, "ResourceCatalog: Deleting folders", async () =>
        {
            await DeleteFoldersAsync(tagsDbContext, orchFolders, rcsFolders);
        });

        await LoggingHelpers.TimedExecution(Logger, "ResourceCatalog: Updating folder", async () =>
        {
            await UpdateFoldersAsync(tagsDbContext, orchFolders, rcsFolders);
        });

        await LoggingHelpers.TimedExecution(Logger, "ResourceCatalog: Adding folder", async () =>
        {
            await AddFoldersAsync(tagsDbContext, orchFolders, rcsFolders);
        });
    }

    private async Task<Dictionary<Guid, Folder>> GetOrchestratorsFoldersAsync(HashSet<Guid> excludedTenants)
    {
        // Returns only live folders of live tenants that have an AccountId; the LEFT JOIN keeps
        // folders whose creator user no longer matches, giving a NULL user key.
        const string sql = """
                           SELECT o.[DisplayName], o.[FullyQualifiedName], o.[Code], o.[Key], o.[CreationTime], t.[Key], t.[AccountId], u.[Key], o.[Type]
                                                 FROM [dbo].[OrganizationUnits] o 
                                                 JOIN [dbo].[Tenants] t ON o.[TenantId] = t.[Id] AND t.[IsDeleted] = 0
                                                 LEFT JOIN [dbo].[Users] u ON o.[CreatorUserId] = u.[Id]
                                                 WHERE o.[IsDeleted] = 0 AND t.[AccountId] IS NOT NULL;
                           """;

        // Columns are read by position, so the indexes must follow the SELECT order; tenant and
        // account keys arrive as text and Guid.Parse throws on any value that is not GUID text.
        Func<Microsoft.Data.SqlClient.SqlConnection, Task<Dictionary<Guid, Folder>>> operation = async connection
            => await connection.RawSqlQueryToDictionaryAsync(
                sql,
                x => new Folder
                {
                    DisplayName = (string)x[0], FullyQualifiedName = x[1] == DBNull.Value ? null : (string)x[1],
                    Code = (string)x[2], Key = (Guid)x[3], Timestamp = (DateTime)x[4], TenantKey = Guid.Parse((string)x[5]),
                    AccountKey = Guid.Parse((string)x[6]), UserKey = x[7] != DBNull.Value ? (Guid)x[7] : null,
                    Type = (FolderType)x[8]
                }, x => x.Key);

        var result = new Dictionary<Guid, Folder>();
        // Results from all Orchestrator databases are merged into one dictionary keyed by folder
        // Key.
        foreach (var queryResult in await ExecuteOnOrchestratorConnectionStringsAsync(operation))
        {
            foreach (var (key, value) in queryResult)
            {
                // A second filter on excluded tenants, so their folders are logged and dropped
                // before merging.
                if (excludedTenants.Contains(value.TenantKey))
                {
                    Logger.LogError("Orchestrator: Skipped folder {Key} of tenant {TenantKey}", key, value.TenantKey);
                    continue;
                }

                // When two databases return the same folder Key, the first one enumerated is kept
                // and each later one is only logged.
                if (!result.TryAdd(key, value))
                {
                    Logger.LogError("Orchestrator: Duplicate folder key {Key}", key);
                }
            }
        }


        Logger.LogInformation("Orchestrator: Loaded {} folders", result.Count);
        return result;
    }

    private async Task<Dictionary<Guid, Folder>> GetResourceCatalogFoldersAsync(EntitiesDbContext tagsDbContext)
    {
        // These are tracked entities of tagsDbContext, so the update phase can change them in
        // place.
        var result = await tagsDbContext.Folders.ToDictionaryAsync(x => x.Key);

        Logger.LogInformation("ResourceCatalog: Loaded {} folders", result.Count);

        return result;
    }

    private async Task DeleteFoldersAsync(EntitiesDbContext tagsDbContext,
        Dictionary<Guid, Folder> orchFolders, Dictionary<Guid, Folder> rcsFolders)
    {
        // Catalog folders with no Orchestrator counterpart; for example catalog keys {A, B}
        // against Orchestrator keys {B, C} delete only A.
        var tsFoldersToDelete = rcsFolders
            .Where(x => !orchFolders.ContainsKey(x.Key))
            .Select(x => x.Value)
            .ToList();

        if (tsFoldersToDelete.Any())
        {
            await ExecuteInBatchesAsync(tsFoldersToDelete, async batch =>
            {
                // Links are matched by the folder's database Id, not by its Key.
                var tsFoldersToDeleteIds = batch.Select(x => x.Id).ToHashSet();

                // find folder links
                var entityFoldersToDelete = await tagsDbContext.EntityFolders
                    .Where(x => tsFoldersToDeleteIds.Contains(x.FolderId)).ToListAsync();

                Logger.LogInformation("ResourceCatalog: Delete folder link(s)");

                // Links go before their folders so that no EntityFolders row is left pointing at a
                // removed folder Id.
                await tagsDbContext.BulkDeleteAsync(entityFoldersToDelete, BulkConfig, ProgressLogger);


                Logger.LogInformation("ResourceCatalog: Delete folder(s)");

                await tagsDbContext.BulkDeleteAsync(batch, BulkConfig, ProgressLogger);
            }, "Folder delete");
        }
    }

    private async Task UpdateFoldersAsync(EntitiesDbContext tagsDbContext,
        Dictionary<Guid, Folder> orchFolders, Dictionary<Guid, Folder> rcsFolders)
    {
        var orchFoldersToUpdate = new Dictionary<Guid, Folder>();

        // Only keys present on both sides are compared; only Code, DisplayName, FullyQualifiedName
        // and Type are checked, so a change in any other field does not count as a change.
        foreach (var (orchFolderId, orchFolder) in orchFolders.Where(x => rcsFolders.ContainsKey(x.Key)))
        {
            var rcsFolder = rcsFolders[orchFolderId];

            if (orchFolder.Code != rcsFolder.Code ||
                orchFolder.DisplayName != rcsFolder.DisplayName ||
                orchFolder.FullyQualifiedName != rcsFolder.FullyQualifiedName ||
                orchFolder.Type != rcsFolder.Type)
            {
                // The Orchestrator values are copied onto the catalog entity, which is then kept
                // as the source of values for the batched write below.
                rcsFolder.Code = orchFolder.Code;
                rcsFolder.DisplayName = orchFolder.DisplayName;
                rcsFolder.FullyQualifiedName = orchFolder.FullyQualifiedName;
                rcsFolder.Type = orchFolder.Type;

                orchFoldersToUpdate.Add(rcsFolder.Key, rcsFolder);
            }
        }

        if (orchFoldersToUpdate.Any())
        {
            var keys = orchFoldersToUpdate.Select(x => x.Key).ToList();

            // Changed folders are reloaded by Key in batches and given the new values again, then
            // SaveChangesAsync persists each batch before the next one starts.
            await ExecuteInBatchesAsync(keys, async batch =>
            {
                foreach (var tsOrchFolder in await tagsDbContext.Folders
                             .Where(x => batch.Contains(x.Key))
                             .ToListAsync())
                {
                    var orchFolder = orchFoldersToUpdate[tsOrchFolder.Key];
                    tsOrchFolder.Code = orchFolder.Code;
                    tsOrchFolder.DisplayName = orchFolder.DisplayName;
                    tsOrchFolder.FullyQualifiedName = orchFolder.FullyQualifiedName;
                    tsOrchFolder.Type = orchFolder.Type;
                }

                await tagsDbContext.SaveChangesAsync();
            }, "Folder update");
        }
    }

    private async Task AddFoldersAsync(EntitiesDbContext tagsDbContext,
        Dictionary<Guid, Folder> orchFolders, Dictionary<Guid, Folder> rcsFolders)
    {
        // Orchestrator folders with no catalog row; with the example above only C is added.
        var orchFoldersToAdd = orchFolders
            .Where(x => !rcsFolders.ContainsKey(x.Key))
            .Select(x => x.Value)
            .ToList();

        if (orchFoldersToAdd.Any())
        {
            await ExecuteInBatchesAsync(orchFoldersToAdd, async batch =>
            {
                // Only new keys reach this call, so it always inserts rows.
                await tagsDbContext.BulkInsertOrUpdateAsync(batch, BulkConfig, ProgressLogger);
            }, "Folder insert");
        }
    }
}
