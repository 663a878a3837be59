/*
 * Copies entities from the Orchestrator source database into a destination EF Core context in
 * fixed-size pages, adding rows whose key is not yet at the destination and updating the rest.
 * MigrateAsync opens one destination context for the whole run and reads the destination's
 * existing keys once. For each page it opens a new source context and runs
 * ProcessEntitiesBatchAsync inside ExecuteResilientTransactionAsync. Derived migrators supply
 * conversion, key extraction, paging and the non-bulk add through the abstract members, and may
 * override the virtual hooks. On SQL Server, inserts and most updates go through
 * EFCore.BulkExtensions; other providers use AddEntitiesToDestination and a load-and-copy update.
 */
using System.Linq.Expressions;
using EFCore.BulkExtensions;
using LinqKit;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;
using Serilog;
using UiPath.IdentityServer.Infrastructure.Data;
using UiPath.IdentityServer.Infrastructure.Data.Entities;
using DbContext = Microsoft.EntityFrameworkCore.DbContext;

namespace DataMigrator.Cli.Migrators;

/// <summary>
/// Keys from GetSourceEntityKey and from GetExistingEntityKeysAtDestinationAsync go into one hash
/// set, so TKey values must compare equal for the same record on both sides.
/// </summary>
public abstract class EntityMigrator<TSourceEntity, TDestinationEntity, TKey, TDestinationContext> : IMigrator
    where TDestinationEntity : class
    where TDestinationContext : Microsoft.EntityFrameworkCore.DbContext
{
    protected readonly Func<DataMigrator.Orchestrator.Models.OrchestratorDbContext> SourceDbContextFactory;
    protected readonly Func<TDestinationContext> DestinationDbContextFactory;
    /// <summary>
    /// Page size, passed as the take of every GetEntitiesBatchFromSourceAsync call.
    /// </summary>
    private readonly int _batchSize;
 protected abstract string MigratorName { get; }

        protected EntityMigrator(
            Func<DataMigrator.Orchestrator.Models.OrchestratorDbContext> sourceDbContextFactory,
            Func<TDestinationContext> destinationDbContextFactory,
            int batchSize,
            ILogger logger)
        {
            SourceDbContextFactory = sourceDbContextFactory;
            DestinationDbContextFactory = destinationDbContextFactory;
            _batchSize = batchSize;
            Logger = logger;
        }
        protected abstract TDestinationEntity ConvertSourceEntityToDestinationEntity(TSourceEntity entity);

        protected abstract void UpdateDestinationEntity(TDestinationEntity sourceEntity, TDestinationEntity destinationEntity);
        protected abstract TKey GetSourceEntityKey(TSourceEntity sourceEntity);
        protected abstract Task<List<TKey>> GetExistingEntityKeysAtDestinationAsync();
        protected abstract TKey GetDestinationEntityKey(TDestinationEntity destinationEntity);
        protected abstract Task<IList<TDestinationEntity>> GetEntitiesAtDestinationByKeysAsync(ISet<TKey> keys);
        protected abstract IAsyncEnumerable<TSourceEntity> GetEntitiesBatchFromSourceAsync(int skip, int take);
        protected abstract void AddEntitiesToDestination(List<TDestinationEntity> entities);
        protected ILogger Logger { get; }
        /// <summary>
        /// MigrateAsync sets this to a new context for each page and disposes it when that page
        /// ends, so it is only usable while a page is being processed.
        /// </summary>
        protected DataMigrator.Orchestrator.Models.OrchestratorDbContext SourceDbContext { get; set; }
        /// <summary>
        /// Set once per MigrateAsync run and disposed when that run ends.
        /// </summary>
        protected TDestinationContext DestinationDbContext{ get; set; }
    public virtual async Task MigrateAsync()
    {
        Logger.Information("Starting migration for {migratorName}", MigratorName);
        var startTime = DateTime.Now;

        var processedEntities = 0;
       // The context is also held in a local so that the finally block disposes the one created
       // here.
       var destinationDbContext = DestinationDbContext = DestinationDbContextFactory.Invoke();
        try
        {
            await ConfigureAsync();
            var existingEntities = await GetExistingEntityKeysAtDestinationAsync();
            // The existing keys are loaded once and then kept current in memory, so later pages
            // need no extra destination query to tell adds from updates.
            var existingEntitiesHash = existingEntities.ToHashSet();
            while (true)
            {
                using (SourceDbContext = SourceDbContextFactory.Invoke())
                {
                    var entityKeysToAdd = new HashSet<TKey>();
                    // Placeholder only; the delegate always overwrites it before it is read.
                    int processedCount = -1;

                    if (!await DestinationDbContext.ExecuteResilientTransactionAsync(async () =>
                        {
                            // The skip is the total number of source rows read so far, including
                            // rows whose conversion returned null, so paging advances by rows read
                            // rather than rows written.
                            var batch = GetEntitiesBatchFromSourceAsync(processedEntities, _batchSize);
                            processedCount =
                                await ProcessEntitiesBatchAsync(existingEntitiesHash, entityKeysToAdd, batch);

                            // An empty page stops the loop, because the false result makes
                            // MigrateAsync break, and skips the save.
                            if (processedCount == 0)
                            {
                                // We need this return value for when no entity are processed in a batch
                                return false;
                            }

                            await DestinationDbContext.SaveChangesAsync();
                            return true;
                        })
                        )
                    {
                        break;
                    }

                    // This runs only after the transactional call returned true, so keys inserted
                    // in this page count as existing in every later page.
                    existingEntitiesHash.UnionWith(entityKeysToAdd);

                    // Example with a batch size of 100 and pages of 100, 100, 40 and then 0 rows:
                    // the skips are 0, 100, 200 and 240, and the fourth page ends the loop.
                    processedEntities += processedCount;
                }
            }
        }
        finally
        {
            ((IDisposable)destinationDbContext)?.Dispose();
        }

        Logger.Information("Finished migration for {migratorName}. The migration took {duration}", MigratorName,
            DateTime.Now - startTime);
    }

    /// <summary>
    /// Derived migrators return false when a null conversion is expected and should be skipped
    /// without logging an error.
    /// </summary>
    protected virtual bool ErrorLoggingOnNullEntity()
    {
        return true;
    }

    /// <summary>
    /// Converts all entities received form the source database to the entities of the destination database.
    /// Updates the entities already at destination or persists new entities
    /// </summary>
    /// <param name="existingKeys">Set with unique keys of the already migrated entities</param>
    /// <param name="entityKeysToAdd">Set with unique keys of the new entities</param>
    /// <param name="sourceEntities">Entities to be migrated</param>
    protected async Task<int> ProcessEntitiesBatchAsync(
        ISet<TKey> existingKeys,
        ISet<TKey> entityKeysToAdd,
        IAsyncEnumerable<TSourceEntity> sourceEntities)
    {
        var entitiesToAdd = new List<TDestinationEntity>();
        var entitiesToUpdate = new List<TDestinationEntity>();
        int count = 0;

        var sources = new List<TSourceEntity>();
        // The whole page is read into memory first, so the source query finishes and
        // PrebatchProcessing sees every row before any conversion.
        await foreach (var entity in sourceEntities)
        {
            sources.Add(entity);
        }
        PrebatchProcessing(sources);
        foreach (var entity in sources)
        {
            var convertedEntity = ConvertSourceEntityToDestinationEntity(entity);
            // The count is raised before the null check, so skipped rows still move the paging
            // offset on.
            count++;

            if (convertedEntity == null)
            {
                if (ErrorLoggingOnNullEntity())
                {
                    Logger.Error("Invalid entity detected at source. Skipping migration of the entity.");
                }
                continue;
            }

            var key = GetSourceEntityKey(entity);
            // existingKeys holds the keys that were at the destination at the start plus the keys
            // added in earlier pages; any other key becomes an insert.
            if (!existingKeys.Contains(key))
            {
                entitiesToAdd.Add(convertedEntity);
                entityKeysToAdd.Add(key);
            }
            else
            {
                entitiesToUpdate.Add(convertedEntity);
            }
        }

        // Updates are written before inserts, and each step runs only when it has entities.
        if (entitiesToUpdate.Any())
        {
            await ProcessUpdatedEntitiesAsync(entitiesToUpdate);
        }

        if (entitiesToAdd.Any())
        {
            await ProcessAddedEntitiesAsync(entitiesToAdd);
        }

        Logger.Information("Entries to add = {add}, entries to update = {update}", entitiesToAdd.Count,
            entitiesToUpdate.Count);

        // The return value is the number of rows read, not the number written; MigrateAsync treats
        // 0 as the end of the source.
        return count;
    }

    protected async Task BatchUpdateEntitiesAtDestinationAsync(List<TDestinationEntity> entitiesToUpdate)
    {
        // The keys come from the converted entities, so they must match the keys the destination
        // lookup uses.
        var keysToEntityToUpdate = entitiesToUpdate.Select(GetDestinationEntityKey).ToHashSet();
        var entitiesFromDestination = await GetEntitiesAtDestinationByKeysAsync(keysToEntityToUpdate);
        // An inner join, so an update whose key has no row at the destination is dropped. No save
        // happens here; MigrateAsync calls SaveChangesAsync after the page.
        foreach(var pair in entitiesToUpdate.Join(entitiesFromDestination,
            GetDestinationEntityKey, GetDestinationEntityKey, (src, dest) => new { src, dest}))
        {
            UpdateDestinationEntity(pair.src, pair.dest);
        }
    }

    protected virtual async Task ProcessAddedEntitiesAsync(List<TDestinationEntity> entities)
    {
        // Only SQL Server takes the bulk insert path; every other provider goes through the
        // derived AddEntitiesToDestination.
        if (DestinationDbContext.Database.IsSqlServer())
        {
            await BulkAddEntitiesToDestinationAsync(entities);
        }
        else
        {
            AddEntitiesToDestination(entities);
        }
    }

    protected virtual async Task BulkAddEntitiesToDestinationAsync(List<TDestinationEntity> entities)
    {
        await DestinationDbContext.BulkInsertAsync(entities);
    }

    protected virtual async Task ProcessUpdatedEntitiesAsync(List<TDestinationEntity> entitiesToUpdate)
    {
        // Bulk update needs both SQL Server and IsBulkUpdateSupported; otherwise the load-and-copy
        // path is used.
        if (DestinationDbContext.Database.IsSqlServer() && IsBulkUpdateSupported())
        {
            await BulkUpdateEntitiesAtDestinationAsync(entitiesToUpdate);
        }
        else
        {
            await BatchUpdateEntitiesAtDestinationAsync(entitiesToUpdate);
        }
    }

    protected virtual async Task BulkUpdateEntitiesAtDestinationAsync(List<TDestinationEntity> entitiesToUpdate)
    {
        BulkConfig bulkConfig = null;
        // For ApplicationUser and its subclasses, LegacyId is excluded from the bulk update, so
        // the stored column value is kept. Other types pass a null config and use the library
        // defaults.
        if (typeof(ApplicationUser).IsAssignableFrom(typeof(TDestinationEntity)))
        {
            bulkConfig = new BulkConfig
            {
                PropertiesToExclude = new List<string> { nameof(ApplicationUser.LegacyId) }
            };
        }

        await DestinationDbContext.BulkUpdateAsync(entitiesToUpdate, bulkConfig);
    }

    /// <summary>
    /// Called once per run, after the destination context is created and before the existing keys
    /// are read.
    /// </summary>
    protected virtual Task ConfigureAsync()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Bulk Update is not supported for the classes that contain owned entities or references of the owned entities.
    /// You can avoid the update conflicts for those classes by using BatchUpdateEntities
    /// </summary>
    protected virtual bool IsBulkUpdateSupported()
    {
        Type[] unsupportedDestinationTypes = new[]
        {
            typeof(UserGroup)
        };

        var currentDestionationType = typeof(TDestinationEntity);

        // return true if the type of the current entity is not being assigned to any of the types containing owned entity
        // also true when destination type is derived from any of the types containing owned entity
        bool isSupported = unsupportedDestinationTypes.Any(t => currentDestionationType.IsAssignableFrom(t));

        // isSupported is true when TDestinationEntity is UserGroup or a type that UserGroup
        // derives from or implements, because the check asks whether the current type is
        // assignable from each listed type. For example, with TDestinationEntity set to UserGroup
        // this returns false and updates use BatchUpdateEntitiesAtDestinationAsync.
        return !isSupported;
    }

    /// <summary>
    /// Runs on each fully read page before conversion. The base does nothing.
    /// </summary>
    protected virtual void PrebatchProcessing(IEnumerable<TSourceEntity> nextBatch)
    {
    }
}
