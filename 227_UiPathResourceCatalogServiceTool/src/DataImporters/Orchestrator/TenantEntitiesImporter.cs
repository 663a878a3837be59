/*
 * Syncs tenant-scoped entities from one or more Orchestrator databases into the resource catalog's
 * Entities table. For each entity type in the tenant query set, it reads the Orchestrator rows and
 * the catalog rows as dictionaries keyed by entity key. It then bulk-inserts keys found only in
 * Orchestrator and bulk-deletes keys found only in the catalog, in batches. Types are handled one
 * after another, with add before delete, and each step is timed and logged.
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

namespace UiPath.ResourceCatalogService.Tools.Core.DataImporters.Orchestrator
{
    public class TenantEntitiesImporter : BaseEntitiesImporter
    {
        public TenantEntitiesImporter(IList<string> orchestratorConnectionStrings, BulkConfig bulkConfig, int batchSize) : base(orchestratorConnectionStrings, bulkConfig, batchSize)
        {
        }

        /// <summary>
        /// The same duplicatedTenants set filters both the Orchestrator read and the catalog read,
        /// so both sides of the comparison leave out the same tenants.
        /// </summary>
        public async Task ImportAsync(EntitiesDbContext tagsDbContext, HashSet<Guid> duplicatedTenants)
        {
            Logger.LogInformation("ResourceCatalog: Starting to import tenant entities...");
            foreach (var entityQuery in Queries.TenantEntityQueries)
            {
                var orchEntities = await LoggingHelpers.TimedExecution(Logger, $"Orchestrator: Get {entityQuery.Key} entities", async () =>
                {
                    return await GetOrchestratorEntitiesAsync(entityQuery.Value, entityQuery.Key, EntityScope.Tenant, duplicatedTenants);
                });

                // The doubled braces in the interpolated string produce a literal "{}"
                // placeholder, which the logger fills with the entity type.
                Logger.LogInformation($"ResourceCatalog: Finding differences for {{}} entities...", entityQuery.Key);

                var rcsEntities = await LoggingHelpers.TimedExecution(Logger, $"ResourceCatalog: Get {entityQuery.Key} entities", async () =>
                {
                    return WithoutTenants(await GetResourceCatalogEntitiesAsync(tagsDbContext, entityQuery.Key), duplicatedTenants);
                });

                await LoggingHelpers.TimedExecution(Logger, $"ResourceCatalog: Add {entityQuery.Key} entities", async () =>
                {
                    await AddEntitiesAsync(tagsDbContext, orchEntities, rcsEntities, entityQuery.Key);
                });
                await LoggingHelpers.TimedExecution(Logger, $"ResourceCatalog: Delete {entityQuery.Key} entities", async () =>
                {
                    await DeleteEntitiesAsync(tagsDbContext, orchEntities, rcsEntities, entityQuery.Key);
                });
            }

            Logger.LogInformation("ResourceCatalog: Import tenant entities done");
        }

        private async Task<Dictionary<Guid, Entity>> GetResourceCatalogEntitiesAsync(EntitiesDbContext tagsDbContext, string entityType)
        {
            // Both sides are lowercased so the type match ignores case, and only tenant-scope rows
            // are loaded. ToDictionaryAsync throws if two loaded rows share an EntityKey.
            var resourceCatalogEntities = await tagsDbContext.Entities.Where(x => x.EntityType.ToLower() == entityType.ToLower() && x.Scope == EntityScope.Tenant).ToDictionaryAsync(x => x.EntityKey);
            Logger.LogInformation("ResourceCatalog: Loaded {} {}s", resourceCatalogEntities.Count, entityType);
            return resourceCatalogEntities;
        }

        private async Task AddEntitiesAsync(EntitiesDbContext tagsDbContext, Dictionary<Guid, Entity> orchEntities, Dictionary<Guid, Entity> rcsEntities, string entityType)
        {
            // Only the key is compared, so an entity present on both sides is left unchanged even
            // if its other fields differ. Example: Orchestrator {A,B} and catalog {B,C} adds A
            // here and deletes C below.
            var entitiesToAdd = orchEntities.Where(x => !rcsEntities.ContainsKey(x.Key))
                .Select(x => x.Value).ToList();

            // Skips the batch helper and its logging when there is nothing new.
            if (entitiesToAdd.Any())
            {
                await ExecuteInBatchesAsync(entitiesToAdd, async batch =>
                {
                    await tagsDbContext.BulkInsertOrUpdateAsync(batch, BulkConfig, ProgressLogger);
                }, $"Entity ({entityType}) insert", "ResourceCatalog:");
            }
        }

        private async Task DeleteEntitiesAsync(EntitiesDbContext tagsDbContext, Dictionary<Guid, Entity> orchEntities, Dictionary<Guid, Entity> rcsEntities, string entityType)
        {
            // Catalog rows whose key no longer exists in Orchestrator for this type are removed.
            var entitiesToDelete = rcsEntities.Where(x => !orchEntities.ContainsKey(x.Key))
                .Select(x => x.Value).ToList();

            if (entitiesToDelete.Any())
            {
                await ExecuteInBatchesAsync(entitiesToDelete, async batch =>
                {
                    await tagsDbContext.BulkDeleteAsync(batch, BulkConfig, ProgressLogger);
                }, $"Entity ({entityType}) delete", "ResourceCatalog:");
            }
        }
    }
}
