using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Transactions;
using Abp.Domain.Entities;
using Abp.Domain.Uow;
using AutoMapper;
using Microsoft.AspNetCore.OData.Query;
using UiPath.Orchestrator.Application.Extensions;
using UiPath.Orchestrator.Application.OData;
using UiPath.Orchestrator.Application.Reports;
using UiPath.Orchestrator.Core.Logging;
using UiPath.Orchestrator.Core.Services;

namespace UiPath.Orchestrator.Application.Services.Export
{
    /// <summary>
    /// Exports the rows of one entity that a list query's $filter and $orderby select (all of
    /// them, without paging), read batch by batch from its manager and projected to TDto.
    /// </summary>
    public class DatabaseExportBuilder<TEntity, TDto> : ExportBuilder<TDto>
        where TEntity : class, IEntity<long>
    {
        private const int DefaultBatchSize = 1000;

        private readonly EntityManager<TEntity> _manager;
        private readonly IQueryOptions<TDto, long> _queryOptions;
        private readonly IMapper _mapper;
        private readonly IUnitOfWorkManager _unitOfWorkManager;
        private readonly bool _requiresNewUnitOfWork;

        /// <param name="requiresNewUnitOfWork">The rows are read in a unit of work of their own
        /// (the reader runs beside the request, not in its unit of work).</param>
        /// <param name="closeStream">The stream is closed when the export ends.</param>
        public DatabaseExportBuilder(
            EntityManager<TEntity> manager,
            IQueryOptions<TDto, long> queryOptions,
            IExportWriter<TDto> exportWriter,
            IUiPathLogger logger,
            IMapper mapper,
            IUnitOfWorkManager unitOfWorkManager,
            bool requiresNewUnitOfWork,
            bool closeStream)
            : base(exportWriter, logger, DefaultBatchSize, closeStream)
        {
            _manager = manager;
            _queryOptions = queryOptions;
            _mapper = mapper;
            _unitOfWorkManager = unitOfWorkManager;
            _requiresNewUnitOfWork = requiresNewUnitOfWork;
        }

        protected override async Task Producer(BlockingCollection<IEnumerable<TDto>> queue, CancellationTokenSource cancellationTokenSource)
        {
            using var unitOfWork = _requiresNewUnitOfWork ? _unitOfWorkManager.Begin(TransactionScopeOption.RequiresNew) : null;

            // Ordered by id first, so the batches don't overlap when the query sets no order.
            IQueryable query = _manager.FindAll().OrderBy(entity => entity.Id).ProjectTo<TDto>(_mapper);
            query = _queryOptions.ODataQueryOptions?.ApplyTo(query, AllowedQueryOptions.Select | AllowedQueryOptions.Expand | AllowedQueryOptions.Top | AllowedQueryOptions.Skip) ?? query;
            var rows = (IQueryable<TDto>)query;

            for (var skip = 0; !cancellationTokenSource.IsCancellationRequested; skip += BatchSize)
            {
                var batch = rows.Skip(skip).Take(BatchSize).ToList();
                if (batch.Count == 0)
                {
                    break;
                }

                queue.Add(batch, cancellationTokenSource.Token);
                if (batch.Count < BatchSize)
                {
                    break;
                }
            }

            if (unitOfWork != null)
            {
                await unitOfWork.CompleteAsync();
            }
        }
    }
}
