/*
 * Synchronizes the resource catalog's tenant table with tenants read from one or more Orchestrator
 * databases. ImportAsync loads both sides once, then deletes catalog tenants that no Orchestrator
 * returned, updates the state of tenants found on both sides, and inserts tenants the catalog
 * lacks. Each step is timed and logged. Orchestrator rows are merged by tenant key, and keys seen
 * more than once are reported with the merged set so the caller can act on them. All three write
 * steps compare against the same two dictionaries loaded before any write, so the catalog snapshot
 * reflects the table as it was before deletions.
 */
using UiPath.ResourceCatalogService.DataAccess.EntityFramework;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;

using EFCore.BulkExtensions;
using Microsoft.Extensions.Logging;
using TenantState = UiPath.ResourceCatalogService.Core.Models.Tenant.TenantState;

namespace UiPath.ResourceCatalogService.Tools.Core.DataImporters.Orchestrator;

public class TenantsImporter : BaseOrchestratorImporter
{
    public TenantsImporter(IList<string> orchestratorConnectionStrings, BulkConfig bulkConfig, int batchSize) : base(orchestratorConnectionStrings, bulkConfig, batchSize) { }

    /// <summary>
    /// Returns the merged Orchestrator tenants and the duplicate keys. The write steps use only the
    /// valid set, so a duplicated key is still synced using its first-seen row.
    /// </summary>
    public async Task<TenantImportResult> ImportAsync(EntitiesDbContext dbContext)
    {
        var orchTenants = await LoggingHelpers.TimedExecution(Logger, "Orchestrator: Get tenants", async () =>
        {
            return await GetOrchestratorsTenantsAsync();
        });

        var rcsTenants = await LoggingHelpers.TimedExecution(Logger, "ResourceCatalog: Get tenants", async () =>
        {
            return await GetResourceCatalogTenantsAsync(dbContext);
        });
        await LoggingHelpers.TimedExecution(Logger, "ResourceCatalog: Deleting tenants", async () =>
        {
            await DeleteTenantsAsync(dbContext, orchTenants.ValidTenants, rcsTenants);
        });

        await LoggingHelpers.TimedExecution(Logger, "ResourceCatalog: Updating tenants", async () =>
        {
            await UpdateTenantsAsync(dbContext, orchTenants.ValidTenants, rcsTenants);
        });
        await LoggingHelpers.TimedExecution(Logger, "ResourceCatalog: Adding tenants", async () =>
        {
            await AddTenantsAsync(dbContext, orchTenants.ValidTenants, rcsTenants);
        });

        return new TenantImportResult(orchTenants.ValidTenants, orchTenants.DuplicatedTenants);
    }

    private async Task<OrchTenants> GetOrchestratorsTenantsAsync()
    {
        var result = new Dictionary<Guid, Tenant>();

        var allTenants = await ExecuteOnOrchestratorConnectionStringsAsync(async (connection) =>
        {
            // Only rows with an account and not flagged deleted are read. The state maps an
            // inactive tenant to Deleted, so IsDeleted=0 with IsActive=0 gives Deleted, and
            // IsActive=1 gives Active. The casts expect Key and AccountId to come back as strings.
            return await connection.RawSqlQueryToDictionaryAsync(@"SELECT t.[Key], t.[AccountId], t.[IsDeleted], t.[IsActive]
                        FROM [dbo].[Tenants] t
                      WHERE t.[AccountId] IS NOT NULL AND t.[IsDeleted] = 0;",
                              (x) => new Tenant
                              {
                                  Key = Guid.Parse((string)x[0]),
                                  AccountKey = Guid.Parse((string)x[1]),
                                  State = ((bool)x[2] || (!(bool)x[3])) ? TenantState.Deleted : TenantState.Active,
                              },
                              x => x.Key);
        }); ;

        var duplicatedTenants = new HashSet<Guid>();

        foreach (var tl in allTenants)
        {
            foreach (var (key, value) in tl)
            {
                // TryAdd keeps the first tenant seen for a key. A later row with that key from
                // another connection's result is dropped and its key recorded. For example, if a
                // key appears in the first and third databases, the first database's row wins.
                if (!result.TryAdd(key, value))
                {
                    Logger.LogError("Orchestrator: Duplicate tenant key {Key}", key);
                    duplicatedTenants.Add(key);
                }
            }
        }

        Logger.LogInformation("Orchestrator: Loaded {} tenants", result.Count);
        return new OrchTenants(result, duplicatedTenants);
    }

    private async Task<Dictionary<Guid, Tenant>> GetResourceCatalogTenantsAsync(EntitiesDbContext dbContext)
    {
        var result = await dbContext.Tenants.ToDictionaryAsync(t => t.Key);
        Logger.LogInformation("ResourceCatalog: Loaded {} tenants", result.Count);
        return result;
    }

    private async Task DeleteTenantsAsync(EntitiesDbContext dbContext, Dictionary<Guid, Tenant> orchTenants, Dictionary<Guid, Tenant> rcsTenants)
    {
        // Any catalog tenant whose key was not returned by the query is deleted. This includes
        // tenants excluded by the filter, such as those with a null AccountId or IsDeleted set.
        var rcsTenantsToDelete = rcsTenants.Where(x => !orchTenants.ContainsKey(x.Key)).Select(x => x.Value).ToList();

        if (rcsTenantsToDelete.Any())
        {
            await ExecuteInBatchesAsync(rcsTenantsToDelete, async (batch) =>
                await dbContext.BulkDeleteAsync(batch, BulkConfig, ProgressLogger),
                "Tenant delete",
                "ResourceCatalog:");
        }
    }

    private async Task UpdateTenantsAsync(EntitiesDbContext dbContext, Dictionary<Guid, Tenant> orchTenants, Dictionary<Guid, Tenant> rcsTenants)
    {
        var orchTenantsToUpdate = new Dictionary<Guid, Tenant>();

        // Only keys present on both sides are compared. A differing state is written onto the
        // loaded catalog entity and collected by key for the batched save.
        foreach (var item in orchTenants.Where(x => rcsTenants.ContainsKey(x.Key)))
        {
            var rcsTenant = rcsTenants[item.Key];

            if (item.Value.State != rcsTenant.State)
            {
                rcsTenant.State = item.Value.State;
                orchTenantsToUpdate.Add(rcsTenant.Key, rcsTenant);
            }
        }

        if (orchTenantsToUpdate.Any())
        {
            await ExecuteInBatchesAsync(orchTenantsToUpdate, async (batch) =>
            {
                var rcsTenantKeysToUpdate = batch.Select(x => x.Key).ToList();

                // Each batch re-reads its keys from the context and copies the state from the
                // collected map. SaveChangesAsync then persists that batch, so earlier batches
                // stay saved if a later one fails.
                foreach (var tenant in await dbContext.Tenants.Where(x => rcsTenantKeysToUpdate.Contains(x.Key)).ToListAsync())
                {
                    var orchTenant = orchTenantsToUpdate[tenant.Key];
                    tenant.State = orchTenant.State;
                }

                await dbContext.SaveChangesAsync();
            },
            "Tenant update",
            "ResourceCatalog:");
        }

        Logger.LogInformation("ResourceCatalog: Bulk updated {} tenants", orchTenantsToUpdate.Count);
    }

    private async Task AddTenantsAsync(EntitiesDbContext dbContext, Dictionary<Guid, Tenant> orchTenants, Dictionary<Guid, Tenant> rcsTenants)
    {
        // Tenants present in Orchestrator but missing from the catalog are written in batches with
        // bulk insert-or-update, using the shared BulkConfig.
        var orchTenantsToAdd = orchTenants.Where(x => !rcsTenants.ContainsKey(x.Key)).Select(x => x.Value).ToList();

        if (orchTenantsToAdd.Any())
        {
            await ExecuteInBatchesAsync(orchTenantsToAdd, async (batch) =>
                await dbContext.BulkInsertOrUpdateAsync(batch, BulkConfig, ProgressLogger),
                "Tenant insert",
                "ResourceCatalog:");
         }

        Logger.LogInformation("ResourceCatalog: Bulk inserted {} tenants", orchTenantsToAdd.Count);
    }

    /// <summary>
    /// Pairs the merged Orchestrator tenants, keyed by tenant key, with the set of keys that
    /// appeared more than once.
    /// </summary>
    record OrchTenants(Dictionary<Guid, Tenant> ValidTenants, HashSet<Guid> DuplicatedTenants) { }
}
