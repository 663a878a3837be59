/*
 * Streams the filtered, sorted MongoDB robot logs into an export. The base ExportBuilder drives
 * the export and calls Producer, which opens a cursor from the store and pushes each cursor batch,
 * mapped to LogReportableDto, onto a blocking queue for the consuming side.
 */
using MongoDB.Driver;
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using UiPath.Orchestrator.Application.Dto.Logging;
using UiPath.Orchestrator.Application.Reports;
using UiPath.Orchestrator.Application.Services.Export;
using UiPath.Orchestrator.Core.Logging;
using UiPath.Orchestrator.Core.OData;

namespace UiPath.Orchestrator.Logs.MongoDb
{
    internal sealed class MongoExportBuilder : ExportBuilder<LogReportableDto>
    {
        private readonly IMongoLogsStore _mongoDataProvider;
        private readonly ExtractedQueryOptions _extractedQueryOptions;
        private readonly AutoMapper.IMapper _mapper;

        /// <summary>
        /// The query options are kept as given and only read when Producer runs; batchSize 10000
        /// and closeStream go straight to the base builder.
        /// </summary>
        public MongoExportBuilder(IMongoLogsStore mongoDataProvider,
            ExtractedQueryOptions extractedQueryOptions,
            IExportWriter<LogReportableDto> exportWriter,
            IUiPathLogger logger,
            AutoMapper.IMapper mapper,
            bool closeStream = true)
            : base(exportWriter, logger, batchSize: 10000, closeStream: closeStream)
        {
            _mongoDataProvider = mongoDataProvider;
            _extractedQueryOptions = extractedQueryOptions;
            _mapper = mapper;
        }

        protected override async Task Producer(BlockingCollection<System.Collections.Generic.IEnumerable<LogReportableDto>> queue, CancellationTokenSource cancellationTokenSource)
        {
            var cursor = await _mongoDataProvider.ProduceExportLogsAsync(_extractedQueryOptions, cancellationTokenSource.Token);
            // Each MoveNextAsync yields one server batch. TryAdd with timeout -1 waits without
            // limit while the queue is full and throws if the token is cancelled, so the loop ends
            // when the cursor is exhausted.
            while (await cursor.MoveNextAsync() && queue.TryAdd(GetEntities(_mapper, cursor.Current), -1, cancellationTokenSource.Token))
            { }
        }
    }
}
