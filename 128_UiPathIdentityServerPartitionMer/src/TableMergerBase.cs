/*
 * Holds the state that each table merger shares, all copied from one IdentityMergerParameters
 * object. This covers the open connection and transaction, the source and target partition ids,
 * the id and username maps, and the in-memory source and target data tables. Subclasses supply the
 * load-into-memory and merge steps and resolve their partition column through
 * GetPartitionColumnName.
 */
using System.Collections.Immutable;
using System.Data;
using Microsoft.Data.SqlClient;
using UiPath.Platform.Logging.Abstractions;
using UiPath.Platform.Partition.Move.Sql.Entity;
using UiPath.IdentityServer.PartitionMerge.Entities;

namespace UiPath.IdentityServer.PartitionMerge;

public abstract class TableMergerBase : IMerger
{
    protected readonly SqlConnection _connection;
    protected readonly SqlTransaction _transaction;
    /// <summary>
    /// Unlike the other fields, this is not readonly, so a subclass may reassign it;
    /// GetPartitionColumnName reads whatever it holds at call time.
    /// </summary>
    protected TableInfo _table;
    
    protected readonly int _sourcePartitionId;
    protected readonly int _targetPartitionId;

    protected readonly string _operationId;

    protected readonly IUiPathLogger _logger;

    protected readonly IDictionary<string, string> _partitionIdColumn;
    protected readonly IDictionary<Guid, Guid> _sourceUserIdToTargetUserIdDict;
    protected readonly IDictionary<string, UsernameUpdateDto> _usernameUpdateDict;
    /// <summary>
    /// Created empty for each instance rather than taken from the parameters. Their element types
    /// match the bigint and uniqueidentifier temp-table columns.
    /// </summary>
    protected readonly HashSet<long> _excludeSettingIds;
    protected readonly HashSet<Guid> _excludeUserIds;
    /// <summary>
    /// These are the same dictionary instances the parameters hold, so changes made through them
    /// are visible to every other holder.
    /// </summary>
    protected readonly IDictionary<string, DataTable> _tableNameToSourceInMemoryDataTableDict;
    protected readonly IDictionary<string, DataTable> _tableNameToTargetInMemoryDataTableDict;

    protected int SqlCommandTimeout { get; }

    protected TableMergerBase(
        IdentityMergerParameters parameters,
        IUiPathLogger logger)
    {
        _connection = parameters.Connection;
        _transaction = parameters.Transaction;
        _table = parameters.Table;
        _sourcePartitionId = parameters.SourcePartitionId;
        _targetPartitionId = parameters.TargetPartitionId;
        _operationId = parameters.OperationId;
        _partitionIdColumn = parameters.PartitionIdColumnMap;
        _sourceUserIdToTargetUserIdDict = parameters.SourceUserIdToTargetUserIdDict;
        _usernameUpdateDict = parameters.UsernameUpdateDict;
        _excludeSettingIds = new HashSet<long>();
        _excludeUserIds = new HashSet<Guid>();
        _tableNameToSourceInMemoryDataTableDict = parameters.TableNameToSourceInMemoryDataTableDict;
        _tableNameToTargetInMemoryDataTableDict = parameters.TableNameToTargetInMemoryDataTableDict;
        // A null timeout in the parameters falls back to 120 seconds.
        SqlCommandTimeout = parameters.SqlCommandTimeout ?? PartitionMergeSqlHelper.SqlCommandTimeoutSeconds;
        _logger = logger;
    }

    /// <summary>
    /// Looks up the table's FullTableName in the map and falls back to PartitionId when there is no
    /// entry, so only tables with a differently named column need an entry.
    /// </summary>
    protected string GetPartitionColumnName()
    {
        if (_partitionIdColumn.ContainsKey(_table.FullTableName))
        {
            return _partitionIdColumn[_table.FullTableName];
        }

        return "PartitionId";
    }

    public abstract Task LoadDataIntoInMemoryDataTable(CancellationToken cancellationToken = default);

    public abstract Task MergeAsync(CancellationToken cancellationToken = default);
}
