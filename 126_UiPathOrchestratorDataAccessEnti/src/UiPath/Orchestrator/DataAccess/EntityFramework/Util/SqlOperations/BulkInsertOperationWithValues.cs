using Abp.Events.Bus.Entities;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.Entity;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Orchestrator.Core.Interfaces.Model;
using UiPath.Orchestrator.Core.Providers;
using UiPath.Orchestrator.DataAccess.Common.Abstractions;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Util.SqlOperations
{
    /// <summary>
    /// Inserts entities in batches through BulkInsertBatch, then audits and raises Created events
    /// for the whole set once every batch has run.
    /// </summary>
    public class BulkInsertOperationWithValues<TEntity>
    {
        private readonly IBulkOperationContext _context;
        private readonly BulkInsertOperationOptions _options;

        public BulkInsertOperationWithValues(IBulkOperationContext context, BulkInsertOperationOptions options = null)
        {
            _context = context;
            _options = options ?? new BulkInsertOperationOptions();
        }

        /// <summary>
        /// Bulk inserts records in the database table using the given schema and table information
        /// </summary>
        /// <param name="entities">The entities to insert</param>
        /// <returns>List of inserted entities, read back from the database if rows must be reloaded or audited, otherwise the given entities</returns>
        public IEnumerable<TEntity> Execute(IEnumerable<TEntity> entities)
        {
            var db = _context.Database;
            var connection = db.Connection;
            var insertedEntities = new List<TEntity>();
            bool openedConnection = false;
            // Opens the connection only if it was closed, and then closes it itself, so a
            // connection the caller already opened stays open.
            if (connection.State == ConnectionState.Closed)
            {
                connection.Open();
                openedConnection = true;
            }

            try
            {
                var batch = new BulkInsertBatch<TEntity>(_options);
                foreach (var entity in entities)
                {
                    // Flushing before AddRow means the limits are checked against the rows already
                    // held, so a batch never passes the size or parameter limit.
                    if (batch.ShouldFlushBatch())
                    {
                        insertedEntities.AddRange(ExecuteBatchInsert(db, batch));
                    }

                    batch.AddRow(entity);
                }

                // add the remaining rows, the batch still has some space
                if (batch.Rows.Count > 0)
                {
                    insertedEntities.AddRange(ExecuteBatchInsert(db, batch));
                }

                // Auditing and events run only after every batch succeeds; if a batch throws,
                // neither happens, even for batches already inserted.
                AuditInsert(insertedEntities);

                TriggerEvents(insertedEntities);
            }
            finally
            {
                if (openedConnection && connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }

            return insertedEntities;
        }

        /// <summary>
        /// Asynchronously bulk inserts records in the database table using the given schema and table information
        /// </summary>
        /// <param name="entities">The entities to insert</param>
        /// <returns>List of inserted entities, read back from the database if rows must be reloaded or audited, otherwise the given entities</returns>
        public async Task<IEnumerable<TEntity>> ExecuteAsync(IEnumerable<TEntity> entities)
        {
            var database = _context.Database;
            var connection = database.Connection;
            var insertedEntities = new List<TEntity>();
            bool openedConnection = false;
            if (connection.State == ConnectionState.Closed)
            {
                await connection.OpenAsync();
                openedConnection = true;
            }

            try
            {
                var batch = new BulkInsertBatch<TEntity>(_options);
                foreach (var entity in entities)
                {
                    if (batch.ShouldFlushBatch())
                    {
                        insertedEntities.AddRange(await ExecuteBatchInsertAsync(database, batch));
                    }

                    batch.AddRow(entity);
                }

                // add the remaining rows, the batch still has some space
                if (batch.Rows.Count > 0)
                {
                    insertedEntities.AddRange(await ExecuteBatchInsertAsync(database, batch));
                }

                AuditInsert(insertedEntities);

                TriggerEvents(insertedEntities);
            }
            finally
            {
                if (openedConnection && connection.State == ConnectionState.Open)
                {
                    connection.Close();
                }
            }

            return insertedEntities;
        }

        /// <summary>
        /// Executes a SQL query to insert a batch of rows. Depending on BulkInsertBatch content, this method will execute a command or a query (if reloadInsertedRows or auditInsert are requested)
        /// </summary>
        private IEnumerable<TEntity> ExecuteBatchInsert(Database database, BulkInsertBatch<TEntity> batch)
        {
            // perform insert
            if (batch.Rows.Count == 0)
            {
                return Enumerable.Empty<TEntity>();
            }

            // Reset in the finally clears the batch even when the insert throws, so the caller
            // never resends the same rows.
            var (query, parameters, returnOutputFields) = GetQueryWithParameters(batch);
            try
            {
                if (returnOutputFields)
                {
                    // Returns new instances read from the OUTPUT rows, carrying database-generated
                    // values, rather than the caller's entities.
                    return database.SqlQuery<TEntity>(query, parameters).ToList();
                }
                else
                {
                    // no output, use command
                    database.ExecuteSqlCommand(query, parameters);
                    // Copied because Reset clears Rows in the finally block.
                    return new List<TEntity>(batch.Rows); // rows are cleared afterwards
                }
            }
            finally
            {
                batch.Reset();
            }
        }

        private async Task<IEnumerable<TEntity>> ExecuteBatchInsertAsync(Database database, BulkInsertBatch<TEntity> batch)
        {
            // perform insert
            if (batch.Rows.Count == 0)
            {
                return Enumerable.Empty<TEntity>();
            }

            var (query, parameters, returnOutputFields) = GetQueryWithParameters(batch);
            try
            {
                if (returnOutputFields)
                {
                    return await database.SqlQuery<TEntity>(query, parameters).ToListAsync();
                }
                else
                {
                    // no output, use command
                    await database.ExecuteSqlCommandAsync(query, parameters);
                    return new List<TEntity>(batch.Rows); // rows are cleared afterwards
                }
            }
            finally
            {
                batch.Reset();
            }
        }

        private void AuditInsert(IEnumerable<TEntity> insertedEntities)
        {
            if (_options.IsAudited)
            {
                if (_context is IAuditableDbContext auditableDbContext)
                {
                    auditableDbContext.PushToAudit(insertedEntities, DataContracts.AuditAction.Create);
                }
            }
        }

        /// <summary>
        /// Raises one change report covering all inserted entities; it is skipped when nothing was
        /// inserted or events are off.
        /// </summary>
        private void TriggerEvents(List<TEntity> insertedEntities)
        {
            if (_options.TriggerEvents && insertedEntities.Any())
            {
                EntityChangeReport entityChangeReport = new EntityChangeReport();
                insertedEntities.ForEach(entity => entityChangeReport.ChangedEntities.Add(new EntityChangeEntry(entity, Abp.Events.Bus.Entities.EntityChangeType.Created)));

                _context.TriggerEntityChangeEvents(entityChangeReport);
            }
        }

        private (string query, object[] parameters, bool returnOutputFields) GetQueryWithParameters(BulkInsertBatch<TEntity> batch)
        {
            bool dataReaderRequired = _options.ReloadInsertedRows || _options.IsAudited || (_options.AutoGeneratedColumns?.Any() ?? false);
            var (query, parameters) = batch.PrepareQueryForInsert(dataReaderRequired);
            return (query, parameters.ToArray(), dataReaderRequired);
        }
    }
}
