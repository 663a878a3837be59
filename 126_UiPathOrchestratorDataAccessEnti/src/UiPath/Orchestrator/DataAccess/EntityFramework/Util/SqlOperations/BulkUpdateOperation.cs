/*
 * Updates many rows of one entity table in a single round trip by staging new values in a session
 * temp table and joining it back to the real table. ExecuteAsync keeps one open connection,
 * creates the temp table, bulk-copies the entities into it, then runs one UPDATE whose OUTPUT rows
 * become the updated entity list. That list is then passed to auditing and entity-change events.
 * The options supply the columns to copy and optional extra filter clauses. Every step shares the
 * Id column plus UpdateColumns, in that order.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Uow;
using Abp.Events.Bus.Entities;
using UiPath.Orchestrator.Core.Interfaces.Model;
using UiPath.Orchestrator.Core.Providers;
using UiPath.Orchestrator.DataAccess.Common.Abstractions;
using UiPath.Orchestrator.DataAccess.EntityFramework.Util.Helpers;
using UiPath.Orchestrator.DataContracts;
using UiPath.Scheduler.Core.Extensions;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Util.SqlOperations
{
    public class BulkUpdateOperation<TEntity, TPrimaryKey> where TEntity : IEntity<TPrimaryKey>
    {
        /// <summary>
        /// Supplies the database connection and the event trigger, and is used for auditing only
        /// when it also implements IAuditableDbContext.
        /// </summary>
        private readonly IBulkOperationContext _context;
        private readonly BulkUpdateOperationOptions _options;

        public BulkUpdateOperation(IBulkOperationContext context, BulkUpdateOperationOptions options)
        {
            _context = context;

            // Options are required, and UpdateColumns must hold at least one column, or the SET
            // list of the UPDATE would be empty.
            _options = options ?? throw new ArgumentNullException(nameof(options));
            if (_options.UpdateColumns.IsNullOrEmpty())
            {
                throw new ArgumentException(nameof(_options.UpdateColumns));
            }
        }

        public async Task ExecuteAsync(IEnumerable<TEntity> entities)
        {
            // A local #temp table lives only as long as its session, so the connection is opened
            // here and kept open across the create, copy and update commands that follow.
            if (_context.Database.Connection.State == System.Data.ConnectionState.Closed)
            {
                await _context.Database.Connection.OpenAsync();
            }

            // The steps must run in this order: the temp table must exist before the bulk copy,
            // and it must be filled before the joining UPDATE.
            string tempTableName = await CreateTempTableAsync();

            await InsertEntitiesIntoTempTableAsync(entities, tempTableName);

            // Only rows whose Id matched a target row and passed the where clauses come back here,
            // so entities missing from the table are neither audited nor raised as events.
            IEnumerable<TEntity> updatedEntities = await UpdateEntitiesAsync(tempTableName);

            AuditInsert(updatedEntities);
            TriggerEvents(updatedEntities);
        }

        private async Task<string> CreateTempTableAsync()
        {
            string tableName = EntityExtensions.GetTableName<TEntity>().Item1;
            string fullTableName = EntityExtensions.GetFullyQualifiedTableName<TEntity>();

            // A random suffix keeps concurrent operations on the same table apart, for example
            // #tmp_Jobs_ followed by 32 hex digits.
            string tempTableName = $"#tmp_{tableName}_{Guid.NewGuid():N}";
            // SELECT TOP(0) INTO copies the column types of Id and the update columns without
            // copying rows. When the source table has an identity column, identity insert is
            // switched on for the temp table so explicit Id values can be written.
            string createTableQuery = $@"
                SELECT TOP(0) {GetTempTableColumns()}
                INTO {tempTableName}
                FROM {fullTableName}

                IF(OBJECTPROPERTY(OBJECT_ID('{fullTableName}'), 'TableHasIdentity') = 1)
                BEGIN
                    SET IDENTITY_INSERT {tempTableName} ON
                END";

            await _context.Database.ExecuteSqlCommandAsync(createTableQuery);

            return tempTableName;
        }

        private async Task InsertEntitiesIntoTempTableAsync(IEnumerable<TEntity> entities, string tempTableName)
        {
            // Entities are streamed through a data reader and are not collected in a list first.
            using (var dataReader = new BulkInsertDataReader<TEntity>(entities.GetEnumerator()))
            using (var bulkCopy = GetSqlBulkCopyInstance())
            {
                // Columns are mapped by name, so the reader must expose names matching Id and each
                // update column.
                foreach (string c in GetColumnNames())
                {
                    bulkCopy.ColumnMappings.Add(c, c);
                }
                bulkCopy.DestinationTableName = tempTableName;
                // The bulk copy reuses the connection timeout value as its own timeout in seconds.
                bulkCopy.BulkCopyTimeout = _context.Database.Connection.ConnectionTimeout;
                bulkCopy.EnableStreaming = true;

                await bulkCopy.WriteToServerAsync(dataReader, UiCancellationTokenProvider.Current);
            }
        }

        private async Task<IEnumerable<TEntity>> UpdateEntitiesAsync(string tempTableName)
        {
            string fullTableName = EntityExtensions.GetFullyQualifiedTableName<TEntity>();

            // For UpdateColumns Status and Priority this yields SET
            // ET.[Status]=TMP.[Status],ET.[Priority]=TMP.[Priority]. The JOIN on Id limits the
            // update to staged rows, and OUTPUT INSERTED.* returns each row as it is after the
            // update.
            var updateQuery = $@"
                UPDATE ET
                SET {GetColumnAssignments("ET", "TMP")}
                OUTPUT INSERTED.*
                FROM {fullTableName} ET
                JOIN {tempTableName} TMP ON TMP.[Id]=ET.[Id]
                {GetWhereClause("ET")}";

            // ToListAsync materializes the results, so the later audit and event steps can
            // enumerate them more than once.
            return await _context.Database.SqlQuery<TEntity>(updateQuery).ToListAsync();
        }

        private SqlBulkCopy GetSqlBulkCopyInstance()
        {
            // KeepIdentity writes the entities' own Id values rather than new identity values. The
            // bulk copy joins the context's current transaction when there is one and uses none
            // otherwise.
            return new SqlBulkCopy(
                (SqlConnection)_context.Database.Connection,
                SqlBulkCopyOptions.KeepIdentity,
                (SqlTransaction)_context.Database.CurrentTransaction?.UnderlyingTransaction);
        }

        private IEnumerable<string> GetColumnNames()
        {
            // Id always comes first because the temp table, the column mappings and the join all
            // depend on it.
            var columns = new List<string> { "Id" };

            columns.AddRange(_options.UpdateColumns);

            return columns;
        }

        private string GetTempTableColumns()
        {
            return string.Join(",", GetColumnNames().Select(c => $"[{c}]"));
        }

        private string GetColumnAssignments(string tableAlias, string tmpTableAlias)
        {
            return string.Join(",", _options.UpdateColumns.Select(c => $"{tableAlias}.[{c}]={tmpTableAlias}.[{c}]"));
        }

        private void AuditInsert(IEnumerable<TEntity> updatedEntities)
        {
            // Auditing needs both the IsAudited option and a context that can audit; otherwise the
            // step does nothing.
            if (_options.IsAudited && _context is IAuditableDbContext auditableContext)
            {
                auditableContext.PushToAudit(updatedEntities, AuditAction.Update);
            }
        }

        private void TriggerEvents(IEnumerable<TEntity> updatedEntities)
        {
            // No change report is raised when events are off or when no rows were updated.
            if (_options.TriggerEvents && updatedEntities.Any())
            {
                var changeReport = new EntityChangeReport();

                foreach (TEntity entity in updatedEntities)
                {
                    changeReport.ChangedEntities.Add(new EntityChangeEntry(entity, EntityChangeType.Updated));
                }

                _context.TriggerEntityChangeEvents(changeReport);
            }
        }

        private string GetWhereClause(string alias)
        {
            if (_options.WhereClauses.IsNullOrEmpty())
            {
                return string.Empty;
            }

            // The leading 1=1 lets every clause be appended with AND. For example, the clause
            // [TenantId]=1 gives WHERE 1=1 AND ET.[TenantId]=1.
            var clause = new StringBuilder("WHERE 1=1");

            foreach (string whereClause in _options.WhereClauses)
            {
                clause.Append($" AND {alias}.{whereClause}");
            }

            return clause.ToString();
        }
    }
}
