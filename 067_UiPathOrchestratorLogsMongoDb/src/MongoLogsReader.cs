/*
 * Serves robot log queries and exports from MongoDB. Each call turns the OData query options into
 * ExtractedQueryOptions and hands them to the injected IMongoLogsStore, either for one page plus a
 * total count or for a streamed export through MongoExportBuilder.
 */
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.Application;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Dto.Logging;
using UiPath.Orchestrator.Application.Interfaces.Logs;
using UiPath.Orchestrator.Application.OData;
using UiPath.Orchestrator.Application.Reports;
using UiPath.Orchestrator.Application.Services.Export;

namespace UiPath.Orchestrator.Logs.MongoDb
{
    public partial class MongoLogsReader : UiPathAppServiceBase, ILogsReader
    {
        private readonly IMongoLogsStore _mongoDataProvider;

        public MongoLogsReader(IMongoLogsStore mongoDataProvider)
        {
            _mongoDataProvider = mongoDataProvider;
        }

        /// <summary>
        /// Runs the paged search first and the count second with the same extracted options, so
        /// both use one filter. The count ignores Skip and Take, so it gives the total across all
        /// pages, and it is cast to int for QueryResult.
        /// </summary>
        public async Task<QueryResult<LogDto>> FindAllAsync(IQueryOptions<LogDto, long> queryOptions, CancellationToken cancellationToken = default)
        {
            var extractedQueryOptions = queryOptions.Extract();

            var mongoLogs = await _mongoDataProvider.SearchAsync(extractedQueryOptions, cancellationToken);
            var logDtos = ParseMongoRobotLogs(mongoLogs);
            var totalCount = await _mongoDataProvider.GetCountAsync(extractedQueryOptions, cancellationToken);

            return new QueryResult<LogDto>(logDtos, (int)totalCount);
        }

        public async Task<long?> GetTotalCountAsync(IQueryOptions<LogDto, long> queryOptions, CancellationToken cancellationToken = default)
        {
            var extractedQueryOptions = queryOptions.Extract();
            var totalCount = await _mongoDataProvider.GetCountAsync(extractedQueryOptions, cancellationToken);
            return totalCount;
        }

        public async Task<ExportResult> ExportAsync(IExportWriter<LogReportableDto> exportWriter,
            IQueryOptions<LogReportableDto, long> queryOptions, System.IO.Stream stream,
            CancellationToken cancellationToken = default)
        {
            // A new builder is made for each export; Logger and Mapper come from the
            // UiPathAppServiceBase base class.
            return await new MongoExportBuilder(_mongoDataProvider, queryOptions.Extract(), exportWriter, Logger, Mapper)
                .ExportAsync(stream, cancellationToken);
        }
    }
}
