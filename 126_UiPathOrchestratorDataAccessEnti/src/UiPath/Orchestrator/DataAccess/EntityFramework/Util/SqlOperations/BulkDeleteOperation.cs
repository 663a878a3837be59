/*
 * Deletes entities by Id with one set-based DELETE per batch, which joins the target table to a
 * table-valued parameter of keys. When auditing, entity events or the ledger need the removed
 * rows, an OUTPUT clause returns them, and the rows are collected across all batches. After the
 * last batch, the collected rows are passed to the ledger, the audit trail and entity change
 * events, in that order.
 */
using Abp.Domain.Entities;
using Abp.Events.Bus.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Interfaces.Model;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.DataAccess.Common.Helpers;
using UiPath.Orchestrator.DataAccess.Common.Abstractions;
using UiPath.Orchestrator.Core.Providers;
using System.Data.Entity;
using UiPath.Orchestrator.DataContracts;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Util.SqlOperations
{
    public class BulkDeleteOperation<TEntity, TPrimaryKey> where TEntity : IEntity<TPrimaryKey>
    {
        private readonly IBulkOperationContext _context;
        private readonly BulkOperationOptions _options;

        public BulkDeleteOperation(IBulkOperationContext context,
                                    BulkOperationOptions options = null)
        {
            _context = context;
            _options = options ?? new BulkOperationOptions();
        }

        public async Task ExecuteAsync(IEnumerable<TEntity> entities)
        {
            // An empty input returns before any SQL is built or any hook runs.
            var materializedEntities = entities as TEntity[] ?? entities.ToArray();
            if (!materializedEntities.Any())
            {
                return;
            }

            // Without BatchSize, all Ids go into a single parameter. With a BatchSize of 500, 1200
            // entities become three commands of 500, 500 and 200 keys.
            var batches = _options.BatchSize.HasValue
                                ? materializedEntities.Select(x => x.Id).Batch(_options.BatchSize.Value)
                                : new[] { materializedEntities.Select(x => x.Id) };

            var deletedEntities = new List<TEntity>();
            var (tableName, schema) = EntityExtensions.GetTableName<TEntity>();
            var ledgerContext = _context as IUiLedgerDbContext;
            // The ledger is used only when the context implements IUiLedgerDbContext and also
            // reports that it is enabled.
            var ledgerEnabled = ledgerContext?.IsLedgerEnabled() == true;
            var collectDeleted = _options.IsAudited || _options.TriggerEvents || ledgerEnabled;
            // The OUTPUT columns come from the deleted pseudo-table, which lets SqlQuery
            // materialize the removed rows as TEntity. Without a consumer, the plain DELETE
            // returns nothing.
            var deletedOutput = collectDeleted ? $"OUTPUT { EntityExtensions.GetOutputString<TEntity>("deleted") }" : string.Empty;
            var sql = $@"
                DELETE target
                { deletedOutput }
                FROM [{ schema }].[{ tableName }] target
                INNER JOIN @temp tmp ON tmp.[Key] = target.[Id]";

            // Batches run one after another, and each command is awaited before the next one
            // starts.
            foreach (var batch in batches)
            {
                // The key column of this parameter is joined to target.[Id], so duplicate Ids in a
                // batch delete the same row only once.
                var tempParameter = StructuredParameter.CreateAsSqlParameter("@temp", batch, defaultSchema: schema);

                if (collectDeleted)
                {
                    // ToListAsync is what actually executes the DELETE and returns the rows it
                    // removed.
                    var entitiesToDelete = await _context.Database.SqlQuery<TEntity>(sql, tempParameter).ToListAsync(UiCancellationTokenProvider.Current);
                    deletedEntities.AddRange(entitiesToDelete);
                }
                else
                {
                    await _context.Database.ExecuteSqlCommandAsync(sql, UiCancellationTokenProvider.Current, tempParameter);
                }
            }

            if (ledgerEnabled)
            {
                ledgerContext.PushToLedger(deletedEntities, Platform.Ledger.Common.LedgerState.Deleted);
            }

            if (_options.IsAudited)
            {
                // If IsAudited is set but the context is not IAuditableDbContext, the rows are
                // deleted without any audit entry.
                if (_context is IAuditableDbContext auditableCtx)
                {
                    auditableCtx.PushToAudit(deletedEntities, AuditAction.Delete);
                }
            }

            if (_options.TriggerEvents)
            {
                var report = new EntityChangeReport();

                // Each collected row becomes one Deleted entry in a single report raised for the
                // whole call.
                deletedEntities.ForEach(entity => report.ChangedEntities.Add(new EntityChangeEntry(entity, EntityChangeType.Deleted)));

                _context.TriggerEntityChangeEvents(report);
            }
        }
    }
}
