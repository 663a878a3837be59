/*
 * Soft-deletes a set of entities by id in one UPDATE that sets IsDeleted, the deleting user and
 * the UTC time, joined against a table-valued parameter of keys. When auditing or events are on,
 * an OUTPUT clause returns the updated rows, which feed the audit push and a Deleted entity-change
 * report. Otherwise the statement runs as a plain command. A ledger-enabled context receives the
 * given entities before the update runs.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using Abp.Domain.Entities.Auditing;
using Abp.Events.Bus.Entities;
using UiPath.Orchestrator.Core.Providers;
using UiPath.Orchestrator.DataAccess.Common.Abstractions;
using UiPath.Orchestrator.DataAccess.Common.Helpers;
using UiPath.Platform.Ledger.Common;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Util.SqlOperations
{
    public class BulkSoftDeleteOperation<TEntity, TPrimaryKey> where TEntity : IEntity<TPrimaryKey>, IDeletionAudited
    {
        private readonly IBulkOperationContext _context;
        private readonly bool _isAudited;
        private readonly bool _triggerEvents;

        public BulkSoftDeleteOperation(IBulkOperationContext context, bool isAudited = true, bool triggerEvents = false)
        {
            _context = context;
            _isAudited = isAudited;
            _triggerEvents = triggerEvents;
        }

        public async Task ExecuteAsync(IEnumerable<TEntity> entities)
        {
            // An empty sequence returns before any SQL or ledger work. Otherwise entities is
            // enumerated again, once for the ids and once for the ledger push.
            if (!entities.Any())
            {
                return;
            }

            var (tableName, schemaName) = EntityExtensions.GetTableName<TEntity>();
            // A missing session gives a null user id, which goes through the null-safe parameter
            // helper.
            var userId = _context.AbpSession?.UserId;
            // All ids travel in one structured parameter, so the whole set is updated by a single
            // statement joined on its Key column.
            var tempParameter = StructuredParameter.CreateAsSqlParameter<TPrimaryKey>(
                "@temp",
                entities.Select(x => x.Id),
                null,
                schemaName
            );
            var userIdParameter = SqlParametersNullSafe.Create<long>(parameterName: "@UserId", value: userId);

            var readBackRows = _isAudited || _triggerEvents;
            // The OUTPUT reads the inserted pseudo-table, which gives the rows as they are after
            // the update, with the deletion fields already set.
            var outputClause = readBackRows ? $"OUTPUT {EntityExtensions.GetOutputString<TEntity>("inserted")}" : string.Empty;
            var query = $@"
                UPDATE target
                SET target.IsDeleted = 1, target.DeleterUserId = @UserId, target.DeletionTime = GETUTCDATE()
                {outputClause}
                FROM [{schemaName}].[{tableName}] target
                INNER JOIN @temp tmp ON tmp.[Key] = target.[Id]";

            // The ledger gets the entities as they were passed in, not the rows read back.
            if ((_context as IUiLedgerDbContext)?.IsLedgerEnabled() == true)
            {
                ((IUiLedgerDbContext)_context).PushToLedger(entities, LedgerState.Deleted);
            }

            // Rows are read back only for auditing or events. Both branches run the same UPDATE.
            if (readBackRows)
            {
                var updatedEntities = await _context.Database.SqlQuery<TEntity>(query, tempParameter, userIdParameter)
                    .ToListAsync(UiCancellationTokenProvider.Current);

                if (_isAudited)
                {
                    if (_context is IAuditableDbContext auditableContext)
                    {
                        auditableContext.PushToAudit(updatedEntities, DataContracts.AuditAction.Delete);
                    }
                }

                // Events come from the rows read back, so an id with no matching row produces no
                // entry.
                if (_triggerEvents && updatedEntities != null)
                {
                    EntityChangeReport entityChangeReport = new EntityChangeReport();
                    updatedEntities.ForEach(entity => entityChangeReport.ChangedEntities.Add(new EntityChangeEntry(entity, Abp.Events.Bus.Entities.EntityChangeType.Deleted)));

                    _context.TriggerEntityChangeEvents(entityChangeReport);
                }
            }
            else
            {
                // avoid SELECT with result
                await _context.Database.ExecuteSqlCommandAsync(query, UiCancellationTokenProvider.Current, tempParameter, userIdParameter);
            }
        }
    }
}
