/*
 * Deletes the rows of an entity's table that match a raw SQL condition, in TOP-limited batches
 * when a batch size is set, and retries on transient errors. ExecuteAsync calls
 * ExecuteInternalAsync in a loop and adds up the row counts until a batch comes back short. Each
 * successful batch restores the retry budget. ExecuteInternalAsync builds the DELETE statement.
 * When auditing is on, it runs the statement as a query that returns the deleted rows and pushes
 * them to the audit if the context supports it; otherwise it runs a plain command.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Threading.Tasks;
using Abp.Domain.Entities;
using UiPath.Orchestrator.Core.Exceptions;
using UiPath.Orchestrator.Core.Interfaces.Model;
using UiPath.Orchestrator.Core.Providers;
using UiPath.Orchestrator.DataAccess.Common.Abstractions;
using UiPath.Orchestrator.DataAccess.Common.Helpers;

namespace UiPath.Orchestrator.DataAccess.EntityFramework.Util.SqlOperations
{
    public class BulkDeleteRetryOperation<TEntity, TPrimaryKey> where TEntity : IEntity<TPrimaryKey>
    {
        private readonly IBulkOperationContext _context;
        private readonly BulkRetryOperationOptions _options;

        public BulkDeleteRetryOperation(IBulkOperationContext context, BulkRetryOperationOptions options = null)
        {
            _context = context;
            _options = options ?? new BulkRetryOperationOptions();
        }

        public async Task<long> ExecuteAsync(string condition, params SqlParameter[] parameters)
        {
            // The budget counts consecutive failures only. With RetryCount 2, three failed
            // attempts in a row end the loop, because the check lets retries reach 0.
            var retries = _options.RetryCount;
            long totalDeletedEntries = 0;
            // This list keeps every transient exception from the whole run, including ones from
            // earlier batches that later succeeded on retry. All of them go into the
            // AggregateException.
            var transientExecptions = new List<Exception>();

            do
            {
                try
                {
                    var rowsAffected = await ExecuteInternalAsync(condition, parameters);
                    totalDeletedEntries += rowsAffected;

                    // Without a batch size one statement deletes every matching row.
                    if (!_options.BatchSize.HasValue || rowsAffected < _options.BatchSize)
                    {
                        return totalDeletedEntries;
                    }

                    // A full batch means more matching rows may remain, so the loop runs the next
                    // batch. For example, with BatchSize 1000, a result of 1000 rows loops again,
                    // while 400 rows returns.
                    retries = _options.RetryCount;
                }
                catch (Exception ex) when (ex.IsAnyRetryableException())
                {
                    transientExecptions.Add(ex);
                    retries--;
                }
            } while (retries >= 0);

            throw new AggregateException(transientExecptions);
        }

        private async Task<long> ExecuteInternalAsync(string condition, params SqlParameter[] parameters)
        {
            if (condition == null)
            {
                // A null condition runs no SQL and reports zero rows.
                return 0;
            }

            var (tableName, schemaName) = EntityExtensions.GetTableName<TEntity>();
            // Auditing needs the removed rows, so the statement adds an OUTPUT clause over the
            // deleted pseudo-table and is read as a query.
            var outputClause = _options.IsAudited ? $"OUTPUT {EntityExtensions.GetOutputString<TEntity>("deleted")}" : string.Empty;
            var query = $@"
                    DELETE {(_options.BatchSize.HasValue ? $"TOP ({_options.BatchSize})" : string.Empty)} target
                    {outputClause}
                    FROM [{schemaName}].[{tableName}] target
                    WHERE {condition}";

            int rowsAffected = 0;
            var deletedRecords = new List<TEntity>();

            // Clone SQL parameters so the original parameters are not lost when the connection is closed and reopened on retries
            var sqlParameters = parameters.Select(x => x.Clone()).ToArray();

            if (_options.IsAudited)
            {
                var deletedEntities = await _context.Database.SqlQuery<TEntity>(query, sqlParameters).ToListAsync(UiCancellationTokenProvider.Current);
                rowsAffected = deletedEntities.Count;
                deletedRecords.AddRange(deletedEntities);
            }
            else
            {
                rowsAffected = await _context.Database.ExecuteSqlCommandAsync(query, UiCancellationTokenProvider.Current, sqlParameters);
            }

            // Only audited runs fill deletedRecords. A context without audit support skips the
            // push even when IsAudited is set.
            if (_options.IsAudited && _context is IAuditableDbContext auditableContext)
            {
                auditableContext.PushToAudit(deletedRecords, DataContracts.AuditAction.Delete);
            }

            return rowsAffected;
        }
    }
}
