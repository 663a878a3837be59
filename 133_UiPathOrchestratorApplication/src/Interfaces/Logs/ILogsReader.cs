using System.IO;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.Application.Dto;
using UiPath.Orchestrator.Application.Dto.Logging;
using UiPath.Orchestrator.Application.OData;
using UiPath.Orchestrator.Application.Reports;
using UiPath.Orchestrator.Application.Services.Export;

namespace UiPath.Orchestrator.Application.Interfaces.Logs
{
    /// <summary>
    /// Reads robot logs back from wherever the server keeps them; the module of the configured
    /// log store registers the one in use.
    /// </summary>
    public interface ILogsReader
    {
        /// <summary>
        /// One page of the logs that match the query, with the number of all matches.
        /// </summary>
        Task<QueryResult<LogDto>> FindAllAsync(IQueryOptions<LogDto, long> queryOptions, CancellationToken cancellationToken = default);

        Task<long?> GetTotalCountAsync(IQueryOptions<LogDto, long> queryOptions, CancellationToken cancellationToken = default);

        /// <summary>
        /// Writes every log that matches the query to the stream through the export writer.
        /// </summary>
        Task<ExportResult> ExportAsync(IExportWriter<LogReportableDto> exportWriter, IQueryOptions<LogReportableDto, long> queryOptions,
            Stream stream, CancellationToken cancellationToken = default);
    }
}
