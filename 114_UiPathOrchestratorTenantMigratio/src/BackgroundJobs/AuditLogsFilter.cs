/*
 * Builds the SQL that limits the AuditLogs table to one tenant, by joining AuditLogEntities and
 * keeping the rows whose TenantId equals the given tenant. All three queries fill the select
 * clause of one shared template and bind @tenantId. There is a count query, a full select, and a
 * batch select that pages by primary key. Callers fetch each next batch by passing the last key
 * they received.
 */
using System.Globalization;
using System.Linq.Expressions;
using System.Text;
using UiPath.Platform.DatabaseOperations.Core.DataAccess;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Explorer;
using UiPath.Platform.DatabaseOperations.DatabaseExplorer.Extensions;
using UiPath.Platform.DatabaseOperations.DataMigration.Utility;
using UiPath.Platform.DatabaseOperations.DataMigration.QueryGenerator;

namespace UiPath.Orchestrator.TenantMigrations.BackgroundJobs;

public class AuditLogsFilter : IFilteredTable
{
    /// <summary>
    /// Counts distinct Ids because one audit log can join to several AuditLogEntities rows and
    /// would otherwise be counted more than once.
    /// </summary>
    private const string CountSql = "COUNT(DISTINCT a.Id)";
    private const string TopSqlTemplate = "DISTINCT TOP({0})";

    // NOTE: AuditLogEntities only contains references to Entities that are created with the current tenant
    private const string BaseSqlTemplate = @"
SELECT {0}
FROM [dbo].[AuditLogs] a
INNER JOIN [dbo].[AuditLogEntities] ae ON a.Id = ae.AuditLogId
WHERE ae.TenantId = @tenantId ";

    private readonly int _tenantId;

    public AuditLogsFilter(TableDescription auditTable, int tenantId)
    {
        _tenantId = tenantId;
        TargetTable = auditTable;
    }
    public TableDescription TargetTable { get; }
    public SqlQuery GenerateCountQuery()
    {
        var query = new SqlQuery(string.Format(CultureInfo.InvariantCulture, BaseSqlTemplate, CountSql));
        query.AddParameter("tenantId", _tenantId);

        return query;
    }

    public SqlQuery GenerateSelectQuery()
    {
        // DISTINCT collapses the duplicate rows that the join produces when one audit log has
        // several entity references.
        var query = new SqlQuery(string.Format(CultureInfo.InvariantCulture, BaseSqlTemplate, "DISTINCT " + GetSelectColumns()));
        query.AddParameter("tenantId", _tenantId);

        return query;
    }

    public SqlQuery GenerateBatchSelectQuery<TKey>(TKey startAfter, int batchSize)
    {
        // With batchSize 1000 this yields "DISTINCT TOP(1000)", which is placed straight before
        // the column list.
        var topSql = string.Format(CultureInfo.InvariantCulture, TopSqlTemplate, batchSize);
        var baseSql = string.Format(CultureInfo.InvariantCulture, BaseSqlTemplate, topSql + GetSelectColumns());

        var queryBuilder = new StringBuilder();
        queryBuilder.Append(baseSql);

        var primaryKeyColumnName = TargetTable.PrimaryKey();
        // The base template ends with a space after @tenantId, so the condition can follow it
        // directly. Rows with keys up to @startAfter were returned by earlier batches.
        queryBuilder.Append(CultureInfo.InvariantCulture, $"AND a.{primaryKeyColumnName.Name} > @startAfter");
        // Ascending key order makes the last row's key the correct startAfter for the next call.
        queryBuilder.Append(CultureInfo.InvariantCulture, $" ORDER BY a.[{primaryKeyColumnName.Name}] ASC");

        var query = new SqlQuery(queryBuilder.ToString());
        query.AddParameter("tenantId", _tenantId);
        query.AddParameter("startAfter", startAfter);

        return query;
    }

    private string GetSelectColumns()
    {
        // Every column of the target table is selected, qualified with the a alias, as in "a.[Id],
        // a.[Action]".
        return string.Join(", ", TargetTable.Columns.Select(c => "a.[" + c.Name + "]"));
    }
}
