/*
 * Loads catalog entities from every configured Orchestrator database and merges them into one
 * dictionary keyed by entity key. A caller-supplied SQL query runs on each connection in turn.
 * Each row is mapped to an Entity with the given type and scope and the source fixed to
 * Orchestrator. Rows of excluded tenants are dropped with an error log. A key already taken is
 * also logged and dropped, so the database listed first in the connection strings wins.
 * WithoutTenants applies the same tenant rule to a dictionary that is already loaded.
 */
using EFCore.BulkExtensions;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.Logging;
using UiPath.ResourceCatalogService.Core;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework;

namespace UiPath.ResourceCatalogService.Tools.Core.DataImporters.Orchestrator;

public class BaseEntitiesImporter : BaseOrchestratorImporter
{
    /// <summary>
    /// Protected, so it is only reached through derived importers. It passes no logger, so the base
    /// class falls back to a console logger named after the concrete type.
    /// </summary>
    protected BaseEntitiesImporter(IList<string> orchestratorConnectionStrings, BulkConfig bulkConfig, int batchSize) : base(orchestratorConnectionStrings, bulkConfig, batchSize)
    {
    }

    /// <summary>
    /// Leaves out the catalog entities of the given tenants; entities without a tenant stay.
    /// </summary>
    protected static Dictionary<Guid, Entity> WithoutTenants(Dictionary<Guid, Entity> entities, HashSet<Guid> tenants) =>
        entities
            .Where(x => !(x.Value.TenantKey.HasValue && tenants.Contains(x.Value.TenantKey.Value)))
            .ToDictionary(x => x.Key, x => x.Value);

    /// <summary>
    /// The query must return, in this order, the key GUID, tenant and account keys as GUID strings,
    /// timestamp, display name, nullable description, nullable user key GUID and search state int.
    /// A NULL tenant or account column fails the string cast, and a malformed one fails Guid.Parse;
    /// either aborts the whole load.
    /// </summary>
    protected async Task<Dictionary<Guid, Entity>> GetOrchestratorEntitiesAsync(string query, string entityType, EntityScope scope, HashSet<Guid> excludedTenants)
    {
        var result = new Dictionary<Guid, Entity>();
        // Produces one dictionary per connection string, in connection string order. Because the
        // query goes through string.Format, literal braces in it must be doubled.
        var orchestratorResults = await ExecuteOnOrchestratorConnectionStringsAsync(async connection =>
            await SqlHelpers.RawSqlQueryToDictionaryAsync(connection,
                // The queries leave the search state as a placeholder ({0}, {1} for packages):
                // imported entities are searchable.
                string.Format(query, (int)EntitySearchState.Indexed, (int)EntitySearchState.Indexed),
                x => new Entity
                {
                    EntityKey = (Guid)x[0],
                    EntityType = entityType,
                    Scope = scope,
                    TenantKey = Guid.Parse((string)x[1]),
                    AccountKey = Guid.Parse((string)x[2]),
                    Timestamp = (DateTime)x[3],
                    DisplayName = (string)x[4],
                    Description = x[5] == DBNull.Value ? null : (string)x[5],
                    UserKey = x[6] == DBNull.Value ? null : (Guid)x[6],
                    SearchState = (EntitySearchState)x[7],
                    Source = "Orchestrator",
                },
                x => x.EntityKey
            )
        );

        foreach (var orchestratorResult in orchestratorResults)
        {
            foreach (var (key, entity) in orchestratorResult)
            {
                // TenantKey is always set by the mapping above, so this is a plain membership
                // test. It runs before TryAdd, so an excluded entity never claims a key.
                if(entity.TenantKey.HasValue && excludedTenants.Contains(entity.TenantKey.Value))
                {
                    Logger.LogError("Orchestrator: Skipped {EntityType} {Key} of tenant {TenantKey}", entityType, key, entity.TenantKey);
                }
                else if (!result.TryAdd(key, entity))
                {
                    Logger.LogError("Orchestrator: Duplicate entity key {Key}", key);
                }
            }
        }

        Logger.LogInformation("Orchestrator: Loaded {} {}(s)", result.Count, entityType);
        return result;
    }
}
