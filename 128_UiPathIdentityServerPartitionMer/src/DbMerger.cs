/*
 * Merges the rows of one partition's identity tables into another partition inside a single
 * caller-supplied SQL transaction. MergeAsync takes the tables in the order TableOrderResolver
 * returns, restricted to the included set. It first loads every table into in-memory DataTables,
 * then merges each table, then rewrites partition IDs and finally user IDs. One TableWithKeyMerger
 * per table and pass does the work, and the two shared dictionaries of DataTables carry the loaded
 * data from the load pass into the merge pass.
 */
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using PartitionMerge.Helper;
using Polly;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using UiPath.IdentityServer.PartitionMerge.Entities;
using UiPath.Platform.Logging.Abstractions;
using UiPath.Platform.Partition.Move.Sql;
using UiPath.Platform.Partition.Move.Sql.Entity;

namespace UiPath.IdentityServer.PartitionMerge;

public class DbMerger
{
    /// <summary>
    /// Brackets are already included so the name can go straight into SQL text.
    /// </summary>
    private static readonly string IdentitySchemaName = "[identity]";
    private readonly SqlConnection _connection;
    private readonly DbContext _dbContext;
    private readonly ISet<string> _includedTables;
    private readonly int _sourcePartitionId;
    private readonly int _targetPartitionId;
    private readonly string _operationId;
    /// <summary>
    /// Handed to every table merger as its PartitionIdColumnMap.
    /// </summary>
    private readonly IDictionary<string,string> _partitionIdColumn;

    private readonly IUiPathLogger _logger;
    private readonly SqlTransaction _transaction;
    /// <summary>
    /// Keys are source user IDs and values the target user IDs they become; ReplaceUserIdAsync
    /// skips all work when this is null or empty.
    /// </summary>
    private readonly IDictionary<Guid,Guid> _sourceUserIdToTargetUserIdDict ;
    private readonly IDictionary<string, UsernameUpdateDto> _usernameUpdateDict;
    /// <summary>
    /// Only stores its arguments, without validation; the connection and transaction must already
    /// be open and are shared by every command this class issues.
    /// </summary>
    public DbMerger(SqlConnection connection,
        SqlTransaction transaction,
        DbContext dbContext,
        int sourcePartitionId,
        int targetPartitionId,
        string operationId,
        ISet<string> includedTables,
        IDictionary<string, string> partitionIdColumn,
        IDictionary<Guid, Guid> sourceUserIdToTargetUserIdDict,
        IDictionary<string, UsernameUpdateDto> usernameUpdateDict,
        IUiPathLogger logger)
    {
        _connection = connection;
        _transaction = transaction;
        _dbContext = dbContext;
        _sourcePartitionId = sourcePartitionId;
        _targetPartitionId = targetPartitionId;
        _operationId = operationId;
        _includedTables = includedTables;
        _partitionIdColumn = partitionIdColumn;
        _sourceUserIdToTargetUserIdDict = sourceUserIdToTargetUserIdDict;
        _usernameUpdateDict = usernameUpdateDict;
        _logger = logger;
    }

    public async Task MergeAsync(CancellationToken cancellationToken = default)
    {
        // Tables are filtered by FullTableName but later looked up by Name, so the resolver's
        // order is kept for both passes.
        var tableInfos = TableOrderResolver.GetTables(_dbContext)
                                         .Where(x =>_includedTables.Contains(x.FullTableName))
                                         .ToList();

        // Polly's parameterless RetryAsync retries a matching failure once, so each step runs at
        // most twice; any other exception propagates at once.
        var retryPolicy = Policy
                .Handle<SqlException>(ex => ex.Number == -2 || ex.Number == 1205) // -2: timeout, 1205: deadlock
                .RetryAsync();

        _logger.LogInformation("Tables merge order is: {mergeOrder}",
            string.Join(" => ",tableInfos.Select(x => x.Name).AsNotPii()));

        var tableNameToSourceInMemoryDataTableDict = new Dictionary<string, DataTable>();
        var tableNameToTargetInMemoryDataTableDict = new Dictionary<string, DataTable>();

        // Every table is loaded before any table is merged, so a merger can read any other table's
        // loaded data from the shared dictionaries.
        foreach (var tableName in tableInfos.Select(tableInfo => tableInfo.Name))
        {
            // A fresh merger is built per pass, so any state carried between passes lives only in
            // the two dictionaries.
            var merger = CreateNewMerger(tableInfos, tableName, tableNameToSourceInMemoryDataTableDict, tableNameToTargetInMemoryDataTableDict);
            await retryPolicy.ExecuteAsync(async () =>
            {
                await merger.LoadDataIntoInMemoryDataTable(cancellationToken);
            });
        }

        foreach (var tableName in tableInfos.Select(tableInfo => tableInfo.Name))
        {
            var merger = CreateNewMerger(tableInfos, tableName, tableNameToSourceInMemoryDataTableDict, tableNameToTargetInMemoryDataTableDict);
            await retryPolicy.ExecuteAsync(async () => 
            {
                await merger.MergeAsync(cancellationToken);
            });
        }

        // Runs only after all table merges have finished, and the user ID rewrite runs after it.
        await retryPolicy.ExecuteAsync(async () =>
        {
            return await ReplacePartitionIdAsync(cancellationToken);
        });

        await retryPolicy.ExecuteAsync(async () =>
        {
            return await ReplaceUserIdAsync(cancellationToken);
        });

    }
    /// <summary>
    /// First matches by Name, so with duplicate names the earliest entry wins; the name always
    /// comes from the same list, so a match exists.
    /// </summary>
    private IMerger CreateNewMerger(IList<TableInfo> tableInfos, string tableName, IDictionary<string, DataTable> tableNameToSourceInMemoryDataTableDict, IDictionary<string, DataTable> tableNameToTargetInMemoryDataTableDict)
    {
        return new TableWithKeyMerger(
        new IdentityMergerParameters
        {
            Connection = _connection,
            Transaction = _transaction,
            TableName = tableName,
            Table = tableInfos.First(t => t.Name == tableName),
            SourcePartitionId = _sourcePartitionId,
            TargetPartitionId = _targetPartitionId,
            OperationId = _operationId,
            PartitionIdColumnMap = _partitionIdColumn,
            Schema = IdentitySchemaName,
            IncludedTables = _includedTables,
            SourceUserIdToTargetUserIdDict = _sourceUserIdToTargetUserIdDict,
            UsernameUpdateDict = _usernameUpdateDict,
            TableNameToSourceInMemoryDataTableDict = tableNameToSourceInMemoryDataTableDict,
            TableNameToTargetInMemoryDataTableDict = tableNameToTargetInMemoryDataTableDict
        },
        _logger);

    }
    /// <summary>
    /// Runs one statement built from the source and target partition IDs and returns the affected
    /// row count that ExecuteNonQueryAsync reports. The timeout is 3600 seconds, one hour. Errors
    /// are logged and rethrown so the retry policy in MergeAsync can still see a SqlException.
    /// </summary>
    private async Task<int> ReplacePartitionIdAsync(CancellationToken cancellationToken)
    {
        string sourceReplacePartitionIdSql =
                PartitionMergeSqlHelper.SourceReplacePartitionIdSql(_sourcePartitionId, _targetPartitionId);
        var result = 0;
        _logger.LogInformation("Starting to replace partition ID...");
        try
        {
            using var sourceReplacePartitionIdCommand = new SqlCommand
            {
                Connection = _connection,
                CommandText = sourceReplacePartitionIdSql,
                Transaction = _transaction,
                CommandTimeout = 3600
            };

            result = await sourceReplacePartitionIdCommand.ExecuteNonQueryAsync(cancellationToken);
            _logger.LogInformation($"Replaced {result} rows partition IDs for tables.");
        }
        catch (Exception ex)
        {
            _logger.LogError($"Replacement failed. {ex}");
            throw;
        }

        return result;
    }
    /// <summary>
    /// Returns 0 without touching the database when there is no mapping. Otherwise one statement
    /// per mapping is joined with newlines into a single batch; two mappings give two statements
    /// sent in one command. The row count returned is the total ExecuteNonQueryAsync reports for
    /// the whole batch.
    /// </summary>
    private async Task<int> ReplaceUserIdAsync(CancellationToken cancellationToken)
    {
        var sourceReplaceUserIdQueriesSB = new StringBuilder();
        var result = 0;
        _logger.LogInformation("Starting to replace user ID...");
        if (_sourceUserIdToTargetUserIdDict is null ||_sourceUserIdToTargetUserIdDict.Count==0)
        {
            _logger.LogInformation("No same user existing in source and target partition. Skip replacement of user ID.");
            return result;
        }
        foreach (var sAndT in _sourceUserIdToTargetUserIdDict)
        {
            var sourceUserId = sAndT.Key;
            var targetUserId = sAndT.Value;
            var sourceReplaceUserIdSql = PartitionMergeSqlHelper.SourceReplaceUserIdSql(sourceUserId, targetUserId);
            sourceReplaceUserIdQueriesSB.Append(sourceReplaceUserIdSql);
            sourceReplaceUserIdQueriesSB.Append('\n');
        }

        try
        {
            using var sourceReplaceUserIdCommand = new SqlCommand
            {
                Connection = _connection,
                CommandText = sourceReplaceUserIdQueriesSB.ToString(),
                Transaction = _transaction,
                CommandTimeout = 3600
            };
            result = await sourceReplaceUserIdCommand.ExecuteNonQueryAsync(cancellationToken);
            _logger.LogDebug($"Replaced {result} rows user IDs for tables.");
        }
        catch (Exception ex)
        {
            _logger.LogError($"Replacement failed. {ex}");
            throw;
        }

        return result;
    }

}
