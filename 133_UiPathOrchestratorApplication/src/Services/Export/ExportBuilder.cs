using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using UiPath.Orchestrator.Application.Reports;
using UiPath.Orchestrator.Core.Logging;

namespace UiPath.Orchestrator.Application.Services.Export
{
    /// <summary>
    /// Exports a list in two halves that run side by side: the producer reads the rows from their
    /// store and adds them to a queue in batches, and the export writes each batch through the
    /// export writer as it arrives, so the whole list is never held in memory.
    /// </summary>
    public abstract class ExportBuilder<TDto>
    {
        // At most this many batches wait in the queue; the producer blocks until one is written.
        private const int QueueCapacity = 2;

        private readonly IExportWriter<TDto> _exportWriter;
        private readonly bool _closeStream;

        protected ExportBuilder(IExportWriter<TDto> exportWriter, IUiPathLogger logger, int batchSize, bool closeStream = true)
        {
            _exportWriter = exportWriter;
            Logger = logger;
            BatchSize = batchSize;
            _closeStream = closeStream;
        }

        protected IUiPathLogger Logger { get; }

        /// <summary>
        /// How many rows a producer should read at a time.
        /// </summary>
        protected int BatchSize { get; }

        /// <summary>
        /// Adds the rows to the queue, batch by batch, until there are no more or the token is
        /// cancelled; the queue is marked complete when it returns.
        /// </summary>
        protected abstract Task Producer(BlockingCollection<IEnumerable<TDto>> queue, CancellationTokenSource cancellationTokenSource);

        /// <summary>
        /// Maps one batch read from the store to rows of the export (at once, so the batch may be
        /// reused by the reader afterwards).
        /// </summary>
        protected static IEnumerable<TDto> GetEntities<TSource>(IMapper mapper, IEnumerable<TSource> entities)
        {
            return mapper.Map<IEnumerable<TSource>, List<TDto>>(entities);
        }

        /// <summary>
        /// Writes the header and then every row the producer reads. A failure on either side stops
        /// both, is logged and rethrown. The stream is closed at the end unless the builder was
        /// told to leave it open.
        /// </summary>
        public async Task<ExportResult> ExportAsync(Stream stream, CancellationToken cancellationToken = default)
        {
            using var cancellationTokenSource = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
            using var queue = new BlockingCollection<IEnumerable<TDto>>(QueueCapacity);

            var producer = Task.Run(async () =>
            {
                try
                {
                    await Producer(queue, cancellationTokenSource);
                }
                finally
                {
                    queue.CompleteAdding();
                }
            });

            long rowCount = 0;
            try
            {
                _exportWriter.WriteHeader(stream);
                foreach (var batch in queue.GetConsumingEnumerable(cancellationTokenSource.Token))
                {
                    var rows = batch as ICollection<TDto> ?? batch.ToList();
                    _exportWriter.WriteRows(stream, rows);
                    rowCount += rows.Count;
                }

                await producer;
            }
            catch (Exception ex)
            {
                cancellationTokenSource.Cancel();
                try
                {
                    await producer;
                }
                catch (Exception)
                {
                    // The producer's own failure or cancellation; the first failure is rethrown below.
                }

                Logger?.Error($"Export of {typeof(TDto).Name} failed after {rowCount} rows", ex);
                throw;
            }
            finally
            {
                if (_closeStream)
                {
                    stream.Dispose();
                }
            }

            return new ExportResult(rowCount);
        }
    }
}
