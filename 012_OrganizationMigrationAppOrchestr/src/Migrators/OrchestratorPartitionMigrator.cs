/*
 * Moves an Orchestrator tenant from one organization to another inside one database transaction,
 * and resolves organizations to tenant keys. RunMergeForOrganizationsAsync builds the EF context
 * and a bulk-operation context, loads the source tenant, then opens a transaction inside EF's
 * execution strategy and calls MigrateAsync. MigrateAsync runs three steps in a fixed order:
 * reassign the tenant's AccountId, rewrite user keys and login provider keys from the merge
 * result's mapping, then overwrite usernames and names. Each step is wrapped in a retry that runs
 * it once more on a SQL timeout or deadlock. GetTenantIdsAsync is independent and returns null if
 * any organization lacks a tenant.
 */
using System.Diagnostics;
using DataMigrator.Orchestrator.Models;
using DataMigrator.Orchestrator.Service.Component;
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Polly;
using UiPath.DataOperations.Core.DataAccess;
using UiPath.DataOperations.Core.DataAccess.Bulk;
using UiPath.DataOperations.Core.Entities;
using UiPath.DataOperations.Core.Model;
using UiPath.DataOperations.Core.Model.Tvps;
using UiPath.Platform.DatabaseOperations.Core.Transactions;
using UiPath.DataOperations.EntityFrameworkCore.Entities;
using UiPath.DataOperations.SqlClient.DataAccess.Bulk.Extensions;
using UiPath.DataOperations.SqlClient.Tvps;
using UiPath.IdentityServer.PartitionMerge.Entities;
using UiPath.Platform.Logging.Abstractions;

namespace OrganizationMigrationApp.Orchestrator.Migrators;

public class OrchestratorPartitionMigrator : IOrchestratorPartitionMigrator
{
    /// <summary>
    /// Connection name and schema shared by the DbMetadata registration and the table-valued
    /// parameter types declared under it.
    /// </summary>
    private const string DefaultConnectionName = "Default";
    private const string DbSchemaName = "dbo";
    private readonly IUiPathLogger<OrchestratorPartitionMigrator> _logger;

    public OrchestratorPartitionMigrator(IUiPathLogger<OrchestratorPartitionMigrator> logger)
    {
        _logger = logger;
    }

    public async Task RunMergeForOrganizationsAsync(Guid sourceOrganizationId, Guid targetOrganizationId,
        MergeResultDto mergeResult, string connectionString,
        CancellationToken cancellationToken = default)
    {
        // Only the text before the first semicolon of the connection string is written to the log.
        _logger.LogInformation($"Going to merge organization: {sourceOrganizationId} into organization {targetOrganizationId} in database {connectionString.Split(';').FirstOrDefault()}...");
        var watch = Stopwatch.StartNew();
        using var dbContext = OrchestratorDbContextHelper.BuildAndGet(connectionString);
        // Registers table-valued parameter types for Guid, int and long keys, each in the dbo
        // schema with a single "Key" column. No collection TVP types are registered.
        var dbMetadata = new DbMetadata(connectionString, DefaultConnectionName, DbSchemaName, new IKeyTvpDbObject[]
        {
            new KeyTvpDbObject<Guid>((parameterName, keys) =>
                TvpParameter.CreateKeysCollectionParameter(parameterName, keys,
                    structuredTypeSchema: DbSchemaName, structuredTypeName: "GuidStructuredType"), DbSchemaName,
                DefaultConnectionName, "GuidStructuredType", "Key"),
            new KeyTvpDbObject<int>((parameterName, keys) =>
                TvpParameter.CreateKeysCollectionParameter(parameterName, keys, structuredTypeSchema: DbSchemaName,
                    structuredTypeName: "Int32StructuredType"), DbSchemaName, DefaultConnectionName,
                "Int32StructuredType", "Key"),
            new KeyTvpDbObject<long>((parameterName, keys) =>
                TvpParameter.CreateKeysCollectionParameter(parameterName, keys, structuredTypeSchema: DbSchemaName,
                    structuredTypeName: "Int64StructuredType"), DbSchemaName, DefaultConnectionName,
                "Int64StructuredType", "Key")
        }, Array.Empty<ICollectionTvpDbObject>());
        // The same unit-of-work strategy and schema provider are handed to both the query executor
        // provider and the EF operation context provider below.
        var unitOfWorkExecutionStrategy = new DefaultUnitOfWorkExecutionStrategy(
            new UnitOfWorkProvider(SqlClientFactory.Instance, () => new DbTransactionStrategy()));
        IEntitySchemaProvider entitySchemaProvider = new EntitySchemaProvider();
        _ = new DefaultDbQueryExecutorProvider(new[] { dbMetadata }, unitOfWorkExecutionStrategy,
            entitySchemaProvider);

        // Built from the same metadata array as above, so bulk operations resolve the same
        // connection name and TVP types.
        IEntityOperationContextProvider entityOperationContextProvider =
            new EFEntityOperationContextProvider(entitySchemaProvider, unitOfWorkExecutionStrategy, new[] { dbMetadata });

        // The context obtained for this dbContext is what every BulkUpdateAsync call in the
        // migration steps goes through.
        var entityOperationContext = entityOperationContextProvider.Get(dbContext);

        // The tenant whose Key equals the source organization id is loaded untracked. If none
        // matches, sourcePartition is null and is passed on as it stands.
        var sourcePartition = await dbContext.Tenants
            .AsNoTracking()
            .Where(x => x.Key == sourceOrganizationId.ToString()).FirstOrDefaultAsync(cancellationToken);

        _logger.LogInformation("Source Partition ID is: {sourcePartition.Id}, target Partition ID is: {targetPartition.Id}", sourceOrganizationId.AsNotPii(), targetOrganizationId.AsNotPii());

        // The transaction is opened inside the strategy's delegate, so any re-execution by the
        // strategy starts with a fresh transaction rather than a half-used one.
        await dbContext.Database.CreateExecutionStrategy().ExecuteAsync(async () =>
        {
            var transaction = dbContext.Database.BeginTransaction();
            try
            {
                await MigrateAsync(dbContext, entityOperationContext,
                    sourcePartition, targetOrganizationId, mergeResult, cancellationToken);
                // Commit happens only after all three migration steps have returned, so the tenant
                // move and the user rewrites land together or not at all.
                await transaction.CommitAsync(cancellationToken);
                watch.Stop();
                _logger.LogInformation("Merge succeeded! Spent {0} seconds.",
                    watch.Elapsed.TotalSeconds.AsNotPii());
            }
            catch (Exception)
            {
                // Rolling back before rethrowing discards every step already applied, and the
                // rethrow lets the execution strategy and the caller see the failure.
                await transaction.RollbackAsync(cancellationToken);
                throw;
            }
            finally
            {
                transaction?.Dispose();
            }
        });
    }

    /// <summary>
    /// Order matters: UpdateAccountsAsync runs after BulkUpdateUsersAsync, so it matches users by
    /// the Key they hold after the rewrite. Each step gets its own retry, so a transient fault in a
    /// later step does not repeat earlier steps.
    /// </summary>
    private async Task MigrateAsync(OrchestratorDbContext dbContext,
        IEntityOperationContext entityOperationContext,
        Tenants sourceTenant, Guid targetOrganizationId,
        MergeResultDto mergeResult, CancellationToken cancellationToken)
    {
        _logger.LogInformation("Start merging the Orchestrator DB Context..");
        await ExecuteWithRetryPolicy(async () =>
        {
            await MigrateTenantAsync(dbContext, sourceTenant, targetOrganizationId,
                cancellationToken);
        });
        await ExecuteWithRetryPolicy(async () =>
        {
            await MigrateUsersAsync(dbContext, entityOperationContext,
                sourceTenant, mergeResult, cancellationToken);
        });
        await ExecuteWithRetryPolicy(async () =>
        {
            await UpdateAccountsAsync(dbContext, entityOperationContext,
                sourceTenant, mergeResult, cancellationToken);
        });
        _logger.LogInformation("Finished merge for Orchestrator DB Context");
    }

    // Retry policy for Azure SQL's temporary issues https://learn.microsoft.com/en-us/azure/azure-sql/database/troubleshoot-common-errors-issues#transient-faults-connectivity-issues-or-other-temporary-failures
    private static async Task ExecuteWithRetryPolicy(Func<Task> action)
    {
        // Polly's RetryAsync with no count retries once with no delay. SQL error -2 (timeout) and
        // 1205 (deadlock) are retried; any other exception propagates on the first failure.
        var retryPolicy = Policy
            .Handle<SqlException>((ex) => ex.Number == -2 || // timeout
                                          ex.Number == 1205 // deadlock
            )
            .RetryAsync();

        await retryPolicy.ExecuteAsync(action);
    }

    private async Task MigrateTenantAsync(OrchestratorDbContext dbContext,
        Tenants sourceTenant, Guid targetOrganizationId,
        CancellationToken cancellationToken)
    {
        try
        {
            _logger.LogInformation($"Start merging tenant: {sourceTenant.Key}. New organization id: {targetOrganizationId}.");
            // The entity was loaded untracked, so Update attaches it and marks every property
            // modified. SaveChanges then writes the whole row, with only AccountId changed.
            sourceTenant.AccountId = targetOrganizationId.ToString();
            dbContext.Tenants.Update(sourceTenant);
            await dbContext.SaveChangesAsync(cancellationToken);
            _logger.LogInformation($"Merged successful for tenant: {sourceTenant.Key}. New organization id: {targetOrganizationId}.");
        }
        catch (Exception ex)
        {
            // The exception is rethrown so RunMergeForOrganizationsAsync rolls the transaction
            // back.
            Console.WriteLine("Merge failed for tenant " + sourceTenant.Key, ex);
            throw;
        }
    }

    private async Task MigrateUsersAsync(OrchestratorDbContext dbContext,
        IEntityOperationContext entityOperationContext,
        Tenants sourceTenant,
        MergeResultDto mergeResult, CancellationToken cancellationToken)
    {
        // User keys are rewritten before login provider keys; both read the same
        // SourceUserIdToTargetUserIdDict mapping.
        await BulkUpdateUsersAsync(dbContext, entityOperationContext, sourceTenant,
            mergeResult, cancellationToken);
        await BulkUpdateUserLoginsAsync(dbContext, entityOperationContext, sourceTenant,
            mergeResult, cancellationToken);
    }

    private async Task BulkUpdateUsersAsync(OrchestratorDbContext dbContext,
        IEntityOperationContext entityOperationContext,
        Tenants sourceTenant,
        MergeResultDto mergeResult, CancellationToken cancellationToken)
    {
        try
        {
            _logger.LogInformation("Start merging users for tenant: " + sourceTenant.Key + ".");
            // The mapping's keys are source user ids, compared directly with Users.Key in the
            // query.
            var userIdsToUpdate = mergeResult.SourceUserIdToTargetUserIdDict.Keys.ToList();
            var usersToUpdate = new List<Users>();
            // Only users of the source tenant whose key appears in the mapping are loaded. They
            // are untracked, so the edits below reach the database only through the bulk update.
            foreach (var user in await dbContext.Users.AsNoTracking()
                         .Where(x => userIdsToUpdate.Contains(x.Key) && x.TenantId == sourceTenant.Id)
                         .ToListAsync(cancellationToken))
            {
                _logger.LogInformation($"Old user key {user.Key}. " +
                                       $"New user key {mergeResult.SourceUserIdToTargetUserIdDict[user.Key]}");
                // Example: a user with Key A, where the mapping holds A → B, keeps its row and its
                // long primary key, but its Key becomes B.
                user.Key = mergeResult.SourceUserIdToTargetUserIdDict[user.Key];
                usersToUpdate.Add(user);
            }

            // When no user matched, the bulk call is skipped entirely.
            if (usersToUpdate.Any())
            {
                // UpdateColumns limits the statement to the Key column, so no other column of the
                // loaded rows is written back.
                await entityOperationContext.BulkUpdateAsync<Users, long>(usersToUpdate, new BulkUpdateOperationOptions(true)
                {
                    UpdateColumns = new List<string>()
                    {
                        nameof(Users.Key)
                    }
                });
                _logger.LogInformation("Successfully merged users for tenant: " + sourceTenant.Key + ". "
                                                                               + "New user keys: " + string.Join(",",
                                                                                   usersToUpdate.Select(x => x.Key)
                                                                                       .Distinct()));
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("Merge users failed for tenant " + sourceTenant.Key, ex);
            throw;
        }
    }

    private async Task BulkUpdateUserLoginsAsync(OrchestratorDbContext dbContext,
        IEntityOperationContext entityOperationContext,
        Tenants sourceTenant,
        MergeResultDto mergeResult, CancellationToken cancellationToken)
    {
        try
        {
            _logger.LogInformation("Start merging user logins for tenant: " + sourceTenant.Key + ".");
            // Login provider keys are strings, so the Guid ids are turned into their hyphenated
            // text form to match them.
            var userLoginKeysToUpdate = mergeResult.SourceUserIdToTargetUserIdDict.Keys.Select(x => x.ToString()).ToList();
            // A string-to-string copy of the mapping, so a provider key read from a row can be
            // looked up directly.
            var userIdMapping = mergeResult.SourceUserIdToTargetUserIdDict
                .ToDictionary(x => x.Key.ToString(), x => x.Value.ToString());
            var userLoginsToUpdate = new List<UserLogins>();
            foreach (var userLogin in await dbContext.UserLogins.AsNoTracking()
                         .Where(x => userLoginKeysToUpdate.Contains(x.ProviderKey) && x.TenantId == sourceTenant.Id)
                         .ToListAsync(cancellationToken))
            {
                _logger.LogInformation("Old user login provider key " + userLogin.ProviderKey +
                                       ". New user login provider key " +
                                       userIdMapping[userLogin.ProviderKey]);
                // Example: a login whose ProviderKey is the text of source id A gets the text of
                // target id B; its TenantId is unchanged.
                userLogin.ProviderKey = userIdMapping[userLogin.ProviderKey];
                userLoginsToUpdate.Add(userLogin);
            }

            if (userLoginsToUpdate.Any())
            {
                // Only ProviderKey is written, keyed by the rows' long primary keys.
                await entityOperationContext.BulkUpdateAsync<UserLogins, long>(userLoginsToUpdate, new BulkUpdateOperationOptions(true)
                {
                    UpdateColumns = new List<string>()
                    {
                        nameof(UserLogins.ProviderKey)
                    }
                });
                _logger.LogInformation("Successfully merged user logins for tenant: " + sourceTenant.Key);
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("Merge user logins failed for tenant " + sourceTenant.Key, ex);
            throw;
        }
    }

    private async Task UpdateAccountsAsync(OrchestratorDbContext dbContext,
        IEntityOperationContext entityOperationContext,
        Tenants sourceTenant,
        MergeResultDto mergeResult, CancellationToken cancellationToken)
    {
        try
        {
            _logger.LogInformation("Start updating accounts for tenant: " + sourceTenant.Key + ".");
            // UsernameUpdateDict is keyed by user ids as strings. new Guid throws FormatException
            // on any key that is not a valid Guid, which fails the step and rolls back the merge.
            var userIdsToUpdate = mergeResult.UsernameUpdateDict.Keys.Select(x => new Guid(x)).ToList();
            var usersToUpdate = new List<Users>();
            foreach (var user in await dbContext.Users.AsNoTracking()
                         .Where(x => userIdsToUpdate.Contains(x.Key) && x.TenantId == sourceTenant.Id)
                         .ToListAsync(cancellationToken))
            {
                // The lookup uses Guid.ToString, lowercase and hyphenated, so a dictionary key
                // stored in another format would not be found here and the lookup throws
                // KeyNotFoundException.
                var usernameDto = mergeResult.UsernameUpdateDict[user.Key.ToString()];
                _logger.LogInformation("Old user's UserName: " + user.UserName + ". " +
                                       "New user's UserName: " + usernameDto.UserName);
                _logger.LogInformation("Old user's Name: " + user.Name + ". " +
                                       "New user's UserName: " + usernameDto.Name);
                // UserName, NormalizedUserName and Name are replaced together; NormalizedUserName
                // is taken from the DTO and not derived here.
                user.UserName = usernameDto.UserName;
                user.NormalizedUserName = usernameDto.NormalizedUserName;
                user.Name = usernameDto.Name;
                usersToUpdate.Add(user);
            }

            if (usersToUpdate.Any())
            {
                // Exactly the three columns set above are written; the Key rewritten earlier is
                // not touched again.
                await entityOperationContext.BulkUpdateAsync<Users, long>(usersToUpdate, new BulkUpdateOperationOptions(true)
                {
                    UpdateColumns = new List<string>()
                    {
                        nameof(Users.UserName),
                        nameof(Users.NormalizedUserName),
                        nameof(Users.Name)
                    }
                });
                _logger.LogInformation("Successfully updated accounts for tenant: " + sourceTenant.Key + ". "
                                                                                   + "Updated accounts: " + string.Join(
                                                                                       ",",
                                                                                       usersToUpdate
                                                                                           .Select(x => x.Key)
                                                                                           .Distinct()));
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine("Updating accounts failed for tenant " + sourceTenant.Key, ex);
            throw;
        }
    }

    /// <summary>
    /// Runs one query per organization against the given connection, taking the first tenant whose
    /// AccountId equals the organization id. For organizations with several tenants, only one
    /// tenant's key is returned.
    /// </summary>
    public async Task<List<Guid>?> GetTenantIdsAsync(List<Guid> organizationsIds,
        string sourceOrchestratorConnectionString, CancellationToken cancellationToken = default)
    {
        var orgIdsNotHaveTenant = new List<Guid>();
        var tenantIds = new List<Guid>();
        using (var dbContext = OrchestratorDbContextHelper.BuildAndGet(sourceOrchestratorConnectionString))
        {
            foreach (var organizationsId in organizationsIds)
            {
                var tenant = await dbContext.Tenants.AsNoTracking()
                    .Where(x => x.AccountId == organizationsId.ToString()).FirstOrDefaultAsync(cancellationToken);
                // Missing tenants are collected rather than stopping at the first, so the error
                // log lists every organization that needs one.
                if (tenant == null)
                {
                    orgIdsNotHaveTenant.Add(organizationsId);
                    continue;
                }

                // The tenant Key is parsed as a Guid; a non-Guid key throws FormatException.
                tenantIds.Add(new Guid(tenant.Key));
            }
        }

        // All or nothing: a single organization without a tenant makes the result null, even if
        // the others resolved. An empty input list yields an empty list.
        if (orgIdsNotHaveTenant.Count != 0)
        {
            _logger.LogError("You need to create a tenant in MSI orchestrator in orgs with org ID {orgIds}.", string.Join(", ", orgIdsNotHaveTenant).AsNotPii());
            return null;
        }

        return tenantIds;
    }
}
