/*
 * Brings the resource catalog's entity dependency rows in line with the dependencies found in one
 * or more Orchestrator databases. The Orchestrator dependencies are read as pairs of Guid keys and
 * turned into catalog rows by joining those keys to resx.Entities. The existing catalog rows are
 * then loaded, and the two snapshots are compared with EntityDependencyModel.EqualityComparer.
 * Catalog rows missing from the Orchestrator set are bulk-deleted first, then Orchestrator rows
 * missing from the catalog are bulk-inserted, each in batches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework;
using EFCore.BulkExtensions;
using Microsoft.Data.SqlClient;
using UiPath.ResourceCatalogService.DataAccess.EntityFramework.Helpers;
using EntityDependencyModel = UiPath.ResourceCatalogService.DataAccess.EntityFramework.Models.EntityDependency;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.EntityFrameworkCore;

namespace UiPath.ResourceCatalogService.Tools.Core.DataImporters.Orchestrator
{
    /// <summary>
    /// Uses the base class for the Orchestrator connection strings, BulkConfig, ProgressLogger,
    /// batching and running a query against each Orchestrator connection.
    /// </summary>
    internal class EntityDependenciesImporter : BaseOrchestratorImporter
    {
        public EntityDependenciesImporter(IList<string> orchestratorConnectionStrings, BulkConfig bulkConfig, int batchSize, ILogger? logger = null) 
            : base(orchestratorConnectionStrings, bulkConfig, batchSize, logger)
        {
        }

        /// <summary>
        /// Both snapshots are taken before any write, so the delete and insert sets come from the
        /// same state. Rows that already match are left untouched.
        /// </summary>
        public async Task ImportAsync(EntitiesDbContext entitiesDbContext)
        {
            var orcEntityDependencies = await LoggingHelpers.TimedExecution(Logger, "Orchestrator: Get entity dependencies", async () =>
            {
                return await GetOrcEntityDependenciesAsync(entitiesDbContext);
            });

            var rcsEntityDependencies = await LoggingHelpers.TimedExecution(Logger, "ResourceCatalog: Get entity dependencies", async () =>
            {
                var rcsEntityDependencies = await entitiesDbContext.EntityDependencies.ToListAsync();

                Logger.LogInformation("ResourceCatalog: Loaded {} entityDependencies", rcsEntityDependencies.Count);

                return rcsEntityDependencies;
            });

            // Deletes run before inserts. Both differences use the pre-write snapshots, so the
            // insert set does not depend on what the delete removed.
            await LoggingHelpers.TimedExecution(Logger, "ResourceCatalog: Delete entity dependencies", async () =>
            {
                await DeleteEntityDependencies(entitiesDbContext, orcEntityDependencies, rcsEntityDependencies);
            });

            await LoggingHelpers.TimedExecution(Logger, "ResourceCatalog: Insert entity dependencies", async () =>
            {
                await InsertEntityDependencies(entitiesDbContext, orcEntityDependencies, rcsEntityDependencies);
            });
        }

        private async Task DeleteEntityDependencies(EntitiesDbContext entitiesDbContext, IEnumerable<EntityDependencyModel> orc, IEnumerable<EntityDependencyModel> rcs)
        {
            // Set difference catalog minus Orchestrator under the model's comparer. For example,
            // catalog {A,B} and Orchestrator {B,C} give a delete set of {A}. Duplicates under the
            // comparer collapse to one entry.
            var deleteEntityDependencies = rcs.ToHashSet(EntityDependencyModel.EqualityComparer);
            var orcEntityDependencies = orc.ToHashSet(EntityDependencyModel.EqualityComparer);
            deleteEntityDependencies.ExceptWith(orcEntityDependencies);

            await ExecuteInBatchesAsync(deleteEntityDependencies, async batch =>
            {
                Logger.LogInformation("ResourceCatalog: Delete entity dependencies");

                await entitiesDbContext.BulkDeleteAsync(batch, BulkConfig, ProgressLogger);
            }, 
            "Entity dependencies delete", "ResourceCatalog:");
        }

        private async Task InsertEntityDependencies(EntitiesDbContext entitiesDbContext, IEnumerable<EntityDependencyModel> orc, IEnumerable<EntityDependencyModel> rcs)
        {
            // Set difference Orchestrator minus catalog. With the same example, catalog {A,B} and
            // Orchestrator {B,C}, the insert set is {C}.
            var orcEntityDependencies = orc.ToHashSet(EntityDependencyModel.EqualityComparer); 
            var insertEntityDependencies = rcs.ToHashSet(EntityDependencyModel.EqualityComparer);
            orcEntityDependencies.ExceptWith(insertEntityDependencies);

            await ExecuteInBatchesAsync(orcEntityDependencies, async batch =>
            {
                Logger.LogInformation("ResourceCatalog: Insert entity dependencies");

                await entitiesDbContext.BulkInsertAsync(batch, BulkConfig, ProgressLogger);
            }, 
            "Entity dependencies insert", "ResourceCatalog:");
        }

        private static async Task<List<EntityDependencyModel>> GetEntityDependencies(EntitiesDbContext entitiesDbContext, IEnumerable<EntityDependenciesImporter.EntityDependency> orcEntityDependencies)
        {
            // Opens a separate SqlConnection from the context's connection string instead of using
            // the EF connection. The null-forgiving operator assumes the context has a connection
            // string configured.
            var connectionString = entitiesDbContext.Database.GetConnectionString()!;
            await using var sqlConnection = new SqlConnection(connectionString);
            await sqlConnection.OpenAsync();

            // The table-valued parameter holds the tuples in order as Value1..Value4: entity key,
            // depends-on key, tenant key, account key. The inner joins drop any pair whose entity
            // or depends-on key has no row in resx.Entities, so the result can be shorter than the
            // input.
            var entityDependencies = await SqlHelpers.RawSqlQueryToListAsync(sqlConnection, $"""
                SELECT d.Value4 as AccountKey, d.Value3 as TenantKey, e.Id as EntityId, de.Id as DependsOnId 
                FROM @deps d
                JOIN resx.Entities e on d.Value1 = e.[EntityKey]
                JOIN resx.Entities de on d.Value2 = de.[EntityKey]
            """, static x => new EntityDependencyModel
            {
                AccountKey = (Guid)x[0], TenantKey = (Guid)x[1], EntityId = (long)x[2], DependsOnId = (long)x[3]
            },
            CancellationToken.None,
            TupleTvpCollection.CreateAsSqlParameter(orcEntityDependencies.Select(x => (x.EntityId, x.DependsOnId, x.TenantKey, x.AccountKey)).Distinct(), "@deps", "resx"));

            await sqlConnection.CloseAsync();

            return entityDependencies;
        }

        private async Task<List<EntityDependencyModel>> GetOrcEntityDependenciesAsync(EntitiesDbContext entitiesDbContext)
        {
            // Runs the query against each Orchestrator connection and returns one list per
            // database. The lists are flattened below.
            var entityDependenciesListList = await ExecuteOnOrchestratorConnectionStringsAsync(async connection =>
            {
                // UNION removes duplicate rows within one database. Rows without an account are
                // filtered out. For releases, CROSS APPLY TOP 1 picks the newest non-deleted
                // release version by CreationTime. A release with no such version, or with no
                // matching package for its feed, identifier and version, yields no row.
                return await SqlHelpers.RawSqlQueryToListAsync(connection, """
                    SELECT * FROM 
                    (
                    -------Queues-----------------
                    SELECT qd.[Key] as EntityId, r.[Key] as DependsOnId, t.AccountId as AccountKey, t.[Key] as TenantKey
                    FROM QueueDefinitions qd 
                    JOIN Releases r on qd.ReleaseId = r.Id 
                    JOIN Tenants t on qd.TenantId = t.Id
                    WHERE qd.IsDeleted = 0 and r.IsDeleted = 0 and t.IsDeleted = 0
                    UNION
                    SELECT qd.[Key] as EntityId, b.[Identifier] as DependsOnId, t.AccountId as AccountKey, t.[Key] as TenantKey
                    FROM QueueDefinitions qd 
                    JOIN RetentionSettings rs on qd.Id = rs.QueueDefinitionId
                    JOIN Buckets b on b.Id = rs.BucketId
                    JOIN Tenants t on qd.TenantId = t.Id
                    WHERE qd.IsDeleted = 0 and rs.IsDeleted = 0 and b.IsDeleted = 0 and t.IsDeleted = 0

                    -------Triggers-----------------
                    UNION
                    SELECT ps.[Key] as EntityId, r.[Key] as DependsOnId, t.AccountId as AccountKey, t.[Key] as TenantKey
                    FROM ProcessSchedules ps 
                    JOIN Releases r on ps.ReleaseId = r.Id 
                    JOIN Tenants t on ps.TenantId = t.Id
                    WHERE ps.IsDeleted = 0 and r.IsDeleted = 0 and t.IsDeleted = 0
                    UNION
                    SELECT ps.[Key] as EntityId, qd.[Key] as DependsOnId, t.AccountId as AccountKey, t.[Key] as TenantKey
                    FROM ProcessSchedules ps 
                    JOIN QueueDefinitions qd on qd.Id = ps.QueueDefinitionId
                    JOIN Tenants t on qd.TenantId = t.Id
                    WHERE ps.IsDeleted = 0 and qd.IsDeleted = 0 and t.IsDeleted = 0

                    -------Releases-----------------
                    UNION
                    SELECT r.[Key] as EntityId, pd.[Key] as DependsOnId, t.AccountId as AccountKey, t.[Key] as TenantKey
                    FROM Releases r
                    CROSS APPLY (
                        SELECT TOP 1 *
                        FROM dbo.ReleaseVersions rv
                        WHERE rv.ReleaseId = r.Id AND rv.IsDeleted = 0
                        ORDER BY CreationTime DESC
                    ) rv
                    JOIN PackageDefinitions pd on r.FeedId = pd.FeedId and  pd.Identifier = r.ProcessKey and pd.Version = rv.VersionNumber
                    JOIN Tenants t on r.TenantId = t.Id
                    WHERE r.IsDeleted = 0 and pd.IsDeleted = 0 and t.IsDeleted = 0
                ) AS source WHERE AccountKey IS NOT NULL
                """, static x => new EntityDependenciesImporter.EntityDependency(
                   EntityId:(Guid)x[0], 
                   DependsOnId:(Guid)x[1], 
                   AccountKey:Guid.Parse((string)x[2]), 
                   TenantKey:Guid.Parse((string)x[3])
                ));
            });

            // Duplicates across databases remain in this flattened list. They are removed by
            // Distinct when the list is translated to catalog ids.
            var orcEntityDependencies = entityDependenciesListList.SelectMany(x => x).ToList();

            Logger.LogInformation("Orchestrator: Entity dependencies count {}", orcEntityDependencies.Count);

            return await GetEntityDependencies(entitiesDbContext, orcEntityDependencies);
        }

        /// <summary>
        /// Holds Orchestrator Guid keys before they are translated to catalog entity ids. Record
        /// value equality compares all four keys.
        /// </summary>
        private record EntityDependency(Guid EntityId, Guid DependsOnId, Guid AccountKey, Guid TenantKey);
    }
}
