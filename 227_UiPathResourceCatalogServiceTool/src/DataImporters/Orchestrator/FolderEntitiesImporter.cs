/*
 * Brings the catalog's folder-scoped entities and their folder links in line with rows read from
 * every Orchestrator connection string, one entity type at a time. For each type, both sides are
 * loaded into dictionaries keyed by entity key or by the (folder key, entity key) pair. Rows only
 * Orchestrator has are inserted and rows only the catalog has are deleted: links first, then
 * entities. The link table's foreign keys and unique index are dropped before the loop. After it,
 * link ids are resolved from keys, dangling links are removed, and the constraints are recreated.
 * Tenants in the excluded set are filtered out of both sides of every comparison, so the diff
 * neither inserts nor deletes their rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using EFCore.BulkExtensions;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using UiPath.ResourceCatalogService.Core;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework.Models;

namespace UiPath.ResourceCatalogService.Tools.Core.DataImporters.Orchestrator
{
    public class FolderEntitiesImporter : BaseEntitiesImporter
    {
        /// <summary>
        /// Connection strings, bulk settings and batch size go straight to the base class, which
        /// supplies the Orchestrator reads, batching, BulkConfig and ProgressLogger used below.
        /// </summary>
        public FolderEntitiesImporter(IList<string> orchestratorConnectionStrings, BulkConfig bulkConfig, int batchSize)
            : base(orchestratorConnectionStrings, bulkConfig, batchSize)
        {
        }

        /// <summary>
        /// Tenants in duplicatedTenants are left out on both sides, so their catalog rows are kept
        /// as they are.
        /// </summary>
        public async Task ImportAsync(EntitiesDbContext tagsDbContext, HashSet<Guid> duplicatedTenants)
        {
            Logger.LogInformation("ResourceCatalog: Starting to import folder entities...");

            // Initial delete of FolderEntities that don't have a valid FolderId and EntityId
            await DeleteBrokenFolderLinks(tagsDbContext);

            // Link rows inserted below carry only FolderKey and EntityKey. Their FolderId and
            // EntityId are not yet resolved, so they could not satisfy the foreign keys or the
            // unique (EntityId, FolderId) index until the update after the loop.
            await LoggingHelpers.TimedExecution(Logger, "ResourceCatalog: Dropping table constraints", async () =>
            {
                await DropEntityFoldersConstraintsAsync(tagsDbContext);
            });

            // Each entry's Key is the entity type name used in every filter and log line. Its
            // Value carries the two Orchestrator queries, one for entities and one for folder
            // links.
            foreach (var entityQuery in Queries.FolderEntityQueries)
            {
                Logger.LogInformation("ResourceCatalog: Finding differences for {} entities...", entityQuery.Key);
                var rcsEntities = await LoggingHelpers.TimedExecution(Logger, $"ResourceCatalog: Loading {entityQuery.Key} entities",
                    async () => WithoutTenants(await GetResourceCatalogEntitiesAsync(tagsDbContext, entityQuery.Key), duplicatedTenants));
                // Links are filtered here by their TenantKey and rebuilt into a dictionary with
                // the same pair key, so the excluded tenants' catalog links never show up as
                // candidates for deletion.
                var rcsFolderEntities = await LoggingHelpers.TimedExecution(Logger, $"ResourceCatalog: Loading {entityQuery.Key} folder link(s)",
                    async () => (await GetResourceCatalogFolderEntitiesAsync(tagsDbContext, entityQuery.Key))
                        .Where(x => !duplicatedTenants.Contains(x.Value.TenantKey))
                        .ToDictionary(x => x.Key, x => x.Value));
                var orchEntities = await LoggingHelpers.TimedExecution(Logger, $"Orchestrator: Getting {entityQuery.Key} entities",
                    async () => await GetOrchestratorEntitiesAsync(entityQuery.Value.EntityQuery, entityQuery.Key, EntityScope.Folder, duplicatedTenants));
                var orchFolderEntities = await LoggingHelpers.TimedExecution(Logger, $"Orchestrator: Getting {entityQuery.Key} entities folder links",
                    async () => await GetOrchestratorFolderLinksAsync(entityQuery.Value.FolderLinkQuery, entityQuery.Key, duplicatedTenants));

                // All four reads finish before any write, so every diff for this type compares
                // against the catalog as it was before this iteration changed it.
                await LoggingHelpers.TimedExecution(Logger, $"ResourceCatalog: Adding {entityQuery.Key} folder entities", async () =>
                {
                    await AddFolderEntitiesAsync(tagsDbContext, orchFolderEntities, rcsFolderEntities, entityQuery.Key);
                });

                await LoggingHelpers.TimedExecution(Logger, $"ResourceCatalog: Deleting {entityQuery.Key} folder entities", async () =>
                {
                    await DeleteFolderEntitiesAsync(tagsDbContext, orchFolderEntities, rcsFolderEntities, entityQuery.Key);
                });

                await LoggingHelpers.TimedExecution(Logger, $"ResourceCatalog: Adding {entityQuery.Key} entities", async () =>
                {
                    await AddEntitiesAsync(tagsDbContext, orchEntities, rcsEntities, entityQuery.Key);
                });

                await LoggingHelpers.TimedExecution(Logger, $"ResourceCatalog: Deleting {entityQuery.Key} entities", async () =>
                {
                    await DeleteEntitiesAsync(tagsDbContext, orchEntities, rcsEntities, entityQuery.Key);
                });
            }

            await FixEntityFoldersForeignKeysAsync(tagsDbContext);

            await AddEntityFoldersConstraintsAsync(tagsDbContext);

            Logger.LogInformation("ResourceCatalog: Import folder entities done");
        }

        /// <summary>
        /// Each statement is wrapped in an IF EXISTS check, so a rerun after a run that stopped
        /// before the constraints were restored does not fail on objects that are already gone.
        /// </summary>
        private static async Task DropEntityFoldersConstraintsAsync(EntitiesDbContext tagsDbContext)
        {
            await tagsDbContext.Database.ExecuteSqlRawAsync(GetDropConstraintSql("[resx].[EntityFolders]", "FK_EntityFolders_Entities_EntityId"));
            await tagsDbContext.Database.ExecuteSqlRawAsync(GetDropConstraintSql("[resx].[EntityFolders]", "FK_EntityFolders_Folders_FolderId"));
            await tagsDbContext.Database.ExecuteSqlRawAsync(GetDropIndexSql("[resx].[EntityFolders]", "IX_EntityFolders_EntityId_FolderId"));
        }

        /// <summary>
        /// The existence check matches the constraint name across all of sys.objects whose
        /// type_desc ends in CONSTRAINT, without restricting it to the table. Names are spliced in
        /// verbatim: ("[resx].[EntityFolders]", "FK_EntityFolders_Folders_FolderId") ends in ALTER
        /// TABLE [resx].[EntityFolders] DROP CONSTRAINT [FK_EntityFolders_Folders_FolderId].
        /// </summary>
        private static string GetDropConstraintSql(string tableName, string constraintName)
        {
            return $@"IF EXISTS(SELECT type_desc
                        FROM sys.objects
                        WHERE type_desc LIKE '%CONSTRAINT'
                        AND OBJECT_NAME(OBJECT_ID)= '{constraintName}')
                    ALTER TABLE {tableName} DROP CONSTRAINT [{constraintName}];";
        }

        /// <summary>
        /// Unlike the constraint check, this one ties the index to the table through
        /// object_id(tableName, 'U'). An index with the same name on another table does not trigger
        /// the drop.
        /// </summary>
        private static string GetDropIndexSql(string tableName, string indexName)
        {
            return $@"IF EXISTS (SELECT name 
                        FROM sys.indexes 
                        WHERE name = N'{indexName}'
                        AND object_id = object_id(N'{tableName}', N'U')) 
                    DROP INDEX {tableName}.[{indexName}];";
        }

        /// <summary>
        /// The type match lowercases both sides, so "Queue" and "queue" are treated as the same
        /// type. ToDictionaryAsync throws if two folder-scoped rows share an EntityKey.
        /// </summary>
        private async Task<Dictionary<Guid, Entity>> GetResourceCatalogEntitiesAsync(EntitiesDbContext tagsDbContext, string entityName)
        {
            // Filter only Folder scoped entities
            var result = await tagsDbContext.Entities.Where(x => x.EntityType.ToLower() == entityName.ToLower() && x.Scope == EntityScope.Folder).ToDictionaryAsync(x => x.EntityKey);

            Logger.LogInformation("ResourceCatalog: Loaded {} {}(s)", result.Count, entityName);

            return result;
        }

        /// <summary>
        /// Links are selected through their Entity navigation by type only, with no scope filter.
        /// The nullable key pair mirrors the Orchestrator dictionary, so ContainsKey comparisons
        /// line up.
        /// </summary>
        private async Task<Dictionary<(Guid? FolderKey, Guid? EntityKey), EntityFolder>> GetResourceCatalogFolderEntitiesAsync(EntitiesDbContext tagsDbContext, string entityName)
        {
            var result = await tagsDbContext.EntityFolders.Where(x => x.Entity.EntityType.ToLower() == entityName.ToLower()).ToDictionaryAsync(x => (x.FolderKey, x.EntityKey));

            Logger.LogInformation("ResourceCatalog: Loaded {} {} folder link(s)", result.Count, entityName);

            return result;
        }

        /// <summary>
        /// Columns 0 and 1 are read as Guids, while 2 and 3 are strings passed to Guid.Parse, which
        /// throws on a malformed value and ends the import. Results from all connections merge into
        /// one dictionary.
        /// </summary>
        private async Task<Dictionary<(Guid? FolderKey, Guid? EntityKey), EntityFolder>> GetOrchestratorFolderLinksAsync(string query, string entityType, HashSet<Guid> excludedTenants)
        {
            var result = new Dictionary<(Guid? FolderKey, Guid? EntityKey), EntityFolder>();

            // The helper yields one result per connection string, each keyed by the (folder,
            // entity) pair. The outer loop flattens them in the order they are returned.
            foreach (var asyncOrchestratorEnumerable in await ExecuteOnOrchestratorConnectionStringsAsync(async connection => await SqlHelpers.RawSqlQueryToDictionaryAsync(connection, query,
                         x => new EntityFolder { FolderKey = (Guid)x[0], EntityKey = (Guid)x[1], TenantKey = Guid.Parse((string)x[2]), AccountKey = Guid.Parse((string)x[3]) },
                         x => (x.FolderKey, x.EntityKey))))
            {
                foreach (var ((folderKey, entityKey), entityFolder) in asyncOrchestratorEnumerable)
                {
                    // Skipped links are left out of the catalog side too, so their catalog copies
                    // are kept.
                    if (excludedTenants.Contains(entityFolder.TenantKey))
                    {
                        Logger.LogError("Orchestrator: Skipped {EntityType} {Key} folder link of tenant {TenantKey}", entityType, (folderKey, entityKey), entityFolder.TenantKey);
                        continue;
                    }

                    // On a repeated pair the first source wins and later ones are only logged. If
                    // two Orchestrator databases both return (F1, E1), the first row is kept and
                    // its TenantKey and AccountKey are the ones inserted.
                    if (!result.TryAdd((folderKey, entityKey), entityFolder))
                    {
                        Logger.LogError("Orchestrator: Duplicate folder entity key {Key}", (folderKey, entityKey));
                    }
                }
            }

            Logger.LogInformation("Orchestrator: Loaded {} {} folder links", result.Count, entityType);

            return result;
        }

        /// <summary>
        /// Only pairs missing from the catalog are sent. A pair already present is not updated even
        /// if its tenant or account key differs on the Orchestrator side, although the bulk call is
        /// an insert-or-update.
        /// </summary>
        private async Task AddFolderEntitiesAsync(EntitiesDbContext tagsDbContext, Dictionary<(Guid?, Guid?), EntityFolder> orchFolderEntities, Dictionary<(Guid?, Guid?), EntityFolder> rcsFolderEntities, string entityName)
        {
            var entityFoldersToAdd = orchFolderEntities
                .Where(x => !rcsFolderEntities.ContainsKey(x.Key))
                .Select(x => x.Value)
                .ToList();

            if (entityFoldersToAdd.Any())
            {
                await ExecuteInBatchesAsync(entityFoldersToAdd, async batch =>
                    {
                        await tagsDbContext.BulkInsertOrUpdateAsync(batch, bulkConfig: BulkConfig, progress: ProgressLogger);
                    },
                    $"Entity ({entityName}) insert",
                    "ResourceCatalog:");
            }
        }

        /// <summary>
        /// Both dictionaries are already stripped of excluded tenants, so their links can appear on
        /// neither side and are never removed here.
        /// </summary>
        private async Task DeleteFolderEntitiesAsync(EntitiesDbContext tagsDbContext, Dictionary<(Guid?, Guid?), EntityFolder> orchFolderEntities, Dictionary<(Guid?, Guid?), EntityFolder> rcsFolderEntities, string entityName)
        {
            // Catalog links whose pair no longer appears in any source are removed.
            var entityFolderForRemoval = rcsFolderEntities.Where(x => !orchFolderEntities.ContainsKey(x.Key))
                .Select(x => x.Value)
                .ToList();

            if (entityFolderForRemoval.Any())
            {
                await ExecuteInBatchesAsync(entityFolderForRemoval, async batch =>
                    {
                        await tagsDbContext.BulkDeleteAsync(batch, bulkConfig: BulkConfig, progress: ProgressLogger);
                    },
                    $"Entity ({entityName}) delete",
                    "ResourceCatalog:");
            }
        }

        /// <summary>
        /// As with links, entities already in the catalog are left untouched. Changed properties on
        /// the Orchestrator side are not written back by this diff.
        /// </summary>
        private async Task AddEntitiesAsync(EntitiesDbContext tagsDbContext, Dictionary<Guid, Entity> orchEntities, Dictionary<Guid, Entity> rcsEntities, string entityName)
        {
            // Add entities only if they don't exist
            var entitiesToAdd = orchEntities.Where(x => !rcsEntities.ContainsKey(x.Key)).Select(x => x.Value).ToList();

            if (entitiesToAdd.Any())
            {
                await ExecuteInBatchesAsync(entitiesToAdd, async batch =>
                    {
                        await tagsDbContext.BulkInsertOrUpdateAsync(batch, bulkConfig: BulkConfig, progress: ProgressLogger);
                    },
                    $"Entity ({entityName}) insert",
                    "ResourceCatalog:");
            }
        }

        /// <summary>
        /// Catalog entities absent from every Orchestrator result are removed, together with their
        /// EntityDependencies rows. Their EntityFolders rows are left to the cleanup after the
        /// loop, which deletes links whose EntityId no longer exists.
        /// </summary>
        private async Task DeleteEntitiesAsync(EntitiesDbContext tagsDbContext, Dictionary<Guid, Entity> orchEntities, Dictionary<Guid, Entity> rcsEntities, string entityName)
        {
            var entitiesToRemove = rcsEntities.Where(x => !orchEntities.ContainsKey(x.Key)).Select(x => x.Value).ToList();

            // This is a lazy query over the list, and it is re-enumerated by Chunk. With 4500 ids,
            // three dependency queries run, with 2000, 2000 and 500 ids.
            var entitiesToRemoveIds = entitiesToRemove.Select(x => x.Id);

            // Chunking keeps the id list that EF Core translates from Contains to at most 2000
            // values per query. All dependencies are deleted before any entity is.
            foreach (var entityIdsChunk in entitiesToRemoveIds.Chunk(2000))
            {
                // We have to delete dependent entities first so FK constraints aren't violated
                var entityDependencies = await tagsDbContext.EntityDependencies.Where(x => entityIdsChunk.Contains(x.EntityId)).ToListAsync();

                if (entityDependencies.Any())
                {
                    await ExecuteInBatchesAsync(entityDependencies, async batch =>
                        {
                            await tagsDbContext.BulkDeleteAsync(batch, bulkConfig: BulkConfig, progress: ProgressLogger);
                        },
                        $"Entity dependencies ({entityName}) delete",
                        "ResourceCatalog:");
                }
            }

            // This runs only after every chunk's dependencies are gone, so no dependency row still
            // points at an entity in this list.
            if (entitiesToRemove.Any())
            {
                await ExecuteInBatchesAsync(entitiesToRemove, async batch =>
                    {
                        await tagsDbContext.BulkDeleteAsync(batch, bulkConfig: BulkConfig, progress: ProgressLogger);
                    },
                    $"Entity ({entityName}) delete",
                    "ResourceCatalog:");
            }
        }

        /// <summary>
        /// A row with FolderId 0 and EntityId 5 is not matched. It stays for the id update and
        /// cleanup at the end.
        /// </summary>
        private async Task DeleteBrokenFolderLinks(EntitiesDbContext tagsDbContext)
        {
            await LoggingHelpers.TimedExecution(Logger, "ResourceCatalog: Cleaning up broken folder links", async () =>
                await tagsDbContext.Database.ExecuteSqlRawAsync($@"DELETE FROM [resx].[EntityFolders]
                           WHERE [FolderId] = 0 AND [EntityId] = 0"));
        }

        /// <summary>
        /// The update must come first. Run the other way round, the NOT IN deletes would drop every
        /// link inserted in this run, because their ids are still unresolved at that point.
        /// </summary>
        private async Task FixEntityFoldersForeignKeysAsync(EntitiesDbContext tagsDbContext)
        {
            await UpdateEntityFolderIdsAsync(tagsDbContext);

            await DeleteUnreferencedEntityFoldersAsync(tagsDbContext);
        }

        private async Task UpdateEntityFolderIdsAsync(EntitiesDbContext tagsDbContext)
        {
            await LoggingHelpers.TimedExecution(Logger, "ResourceCatalog: Updating table references", async () =>
            {
                // Inner joins mean a row whose FolderKey or EntityKey matches no existing folder
                // or entity keeps its previous ids. The following cleanup then removes it. Every
                // row with both keys is rewritten, not only new ones.
                await tagsDbContext.Database.ExecuteSqlRawAsync($@"UPDATE ef
                            SET ef.[FolderId] = f.[Id],
                                ef.[EntityId] = e.[Id]
                              FROM [resx].[EntityFolders] ef
                              JOIN [resx].[Folders] f ON f.[Key] = ef.[FolderKey]
                              JOIN [resx].[Entities] e ON e.[EntityKey] = ef.[EntityKey]
                            WHERE ef.[FolderKey] IS NOT NULL AND ef.[EntityKey] IS NOT NULL;");
            });
        }

        /// <summary>
        /// Entity-side and folder-side orphans are removed in two statements. A row is deleted if
        /// either of its ids has no match.
        /// </summary>
        private async Task DeleteUnreferencedEntityFoldersAsync(EntitiesDbContext tagsDbContext)
        {
            // Do one last clean up of the EntityFolders table to reference only existing Folders and Entities
            await LoggingHelpers.TimedExecution(Logger, "ResourceCatalog: Cleaning up unreferenced entity folder links", async () =>
            {
                await tagsDbContext.Database.ExecuteSqlRawAsync($@"DELETE FROM [resx].[EntityFolders]
                           WHERE [EntityId] NOT IN (SELECT [Id] FROM [resx].[Entities])");
                await tagsDbContext.Database.ExecuteSqlRawAsync($@"DELETE FROM [resx].[EntityFolders]
                           WHERE [FolderId] NOT IN (SELECT [Id] FROM [resx].[Folders])");
            });
        }

        private async Task AddEntityFoldersConstraintsAsync(EntitiesDbContext tagsDbContext)
        {
            // Restore FKs for resx.EntityFolders referenced Folders and Entities table ids
            await LoggingHelpers.TimedExecution(Logger, "ResourceCatalog: Adding table constraints", async () =>
            {
                // WITH CHECK validates existing rows, so adding the keys fails if any link still
                // points to a missing folder or entity; the cleanup just before is what lets it
                // succeed. These statements have no existence guard, so they depend on the earlier
                // drop having removed the objects.
                await tagsDbContext.Database.ExecuteSqlRawAsync($@"ALTER TABLE [resx].[EntityFolders]  WITH CHECK ADD  CONSTRAINT [FK_EntityFolders_Folders_FolderId] FOREIGN KEY([FolderId])
                                                                REFERENCES [resx].[Folders]([Id])");
                await tagsDbContext.Database.ExecuteSqlRawAsync($@"ALTER TABLE [resx].[EntityFolders]  WITH CHECK ADD  CONSTRAINT [FK_EntityFolders_Entities_EntityId] FOREIGN KEY([EntityId])
                                                                REFERENCES [resx].[Entities]([Id])");
                // Creating the unique index fails if two link rows resolve to the same (EntityId,
                // FolderId), for example two distinct key pairs whose keys map to one folder id
                // and one entity id.
                await tagsDbContext.Database.ExecuteSqlRawAsync($@"CREATE UNIQUE NONCLUSTERED INDEX [IX_EntityFolders_EntityId_FolderId] ON [resx].[EntityFolders]
                                                                (
                                                                    [EntityId] ASC,
                                                                    [FolderId] ASC
                                                                )");
            });
        }
    }
}
