using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using MongoDB.Driver;
using UiPath.Orchestrator.Core.OData;

namespace UiPath.Orchestrator.Logs.MongoDb
{
    /// <summary>
    /// All queries take their filter from the extracted OData options and are scoped to the session
    /// tenant when one exists.
    /// </summary>
    public interface IMongoLogsStore
    {
        /// <summary>
        /// Search all Robot Logs
        /// (The filter is applied depending what was set in the extractedQueryOptions)
        /// </summary>
        /// <param name="extractedQueryOptions">OData query options.</param>
        /// <returns>The Robot Logs.</returns>
        public Task<IEnumerable<MongoUiLog>> SearchAsync(ExtractedQueryOptions extractedQueryOptions, CancellationToken cancellationToken = default);

        /// <summary>
        /// Get count of all Robot Logs.
        /// (The filter is applied depending what was set in the extractedQueryOptions)
        /// </summary>
        /// <param name="extractedQueryOptions">OData query options.</param>
        /// <returns>The total number of Robot Logs.</returns>
        public Task<long> GetCountAsync(ExtractedQueryOptions extractedQueryOptions = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Returns a cursor over all matching logs in sort order, without paging; the caller must
        /// dispose it.
        /// </summary>
        public Task<IAsyncCursor<MongoUiLog>> ProduceExportLogsAsync(ExtractedQueryOptions extractedQueryOptions, CancellationToken cancellationToken = default);
    }
}
