/*
 * A mutable bag of merge inputs. It carries an optional SQL connection and transaction, source and
 * target partition ids, an optional command timeout and schema, and the tables to include. It also
 * holds a partition-id column name per table, a map from source to target user ids, username
 * updates keyed by string, and source and target DataTables keyed by table name.
 */
using System.Data;
using Microsoft.Data.SqlClient;
using UiPath.Platform.Partition.Move.Sql.Entity;

namespace UiPath.IdentityServer.PartitionMerge.Entities;

public class IdentityMergerParameters
{
    public string? TableName { get; set; }

    public SqlConnection? Connection { get; set; }

    public SqlTransaction? Transaction { get; set; }

    public string OperationId { get; set; }

    public TableInfo? Table { get; set; }

    public int SourcePartitionId { get; set; }

    public int TargetPartitionId { get; set; }

    public int? SqlCommandTimeout { get; set; }

    public string? Schema { get; set; }

    public ISet<string> IncludedTables { get; set; }

    public IDictionary<string, string> PartitionIdColumnMap { get; set; }

    public IDictionary<Guid, Guid> SourceUserIdToTargetUserIdDict { get; set; }

    public IDictionary<string, UsernameUpdateDto> UsernameUpdateDict { get; set; }

    public IDictionary<string, DataTable> TableNameToSourceInMemoryDataTableDict { get; set; }

    public IDictionary<string, DataTable> TableNameToTargetInMemoryDataTableDict { get; set; }
}
