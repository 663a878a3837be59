using Abp.Domain.Repositories;
using Castle.Core.Logging;
using UiPath.Orchestrator.Core.BackgroundTasks;
using UiPath.Orchestrator.Core.Model.MultiTenancy;
using UiPath.Scheduler.Core;
using UiPath.Scheduler.Core.BackgroundTasks;

namespace UiPath.Orchestrator.Retention.Abstractions;

/// <summary>
/// A retention job in two steps. Transfer stages the expired items of each tenant that has the
/// feature on, batch by batch until a batch stages fewer than the transfer batch size. Process
/// enqueues, per tenant with the feature on, one task of THandler for the resources that have
/// staged rows; the task works them off. A tenant's failure is logged and the others go on; the
/// step then fails with its retention error code.
/// </summary>
public abstract class BaseRetentionPolicyWorker<THandler> : IRetentionJob
    where THandler : class, IBackgroundTaskHandler
{
    private readonly RetentionOptions _options;
    private readonly IUiBackgroundTaskService<UiRetentionBackgroundTask> _backgroundTaskService;

    protected BaseRetentionPolicyWorker(RetentionOptions options, ILogger logger, IUiBackgroundTaskService<UiRetentionBackgroundTask> backgroundTaskService)
    {
        _options = options;
        Logger = logger;
        _backgroundTaskService = backgroundTaskService;
    }

    protected ILogger Logger { get; }

    /// <summary>
    /// The tenants a transfer goes through (set by the container).
    /// </summary>
    public IRepository<UiTenant> TenantRepository { get; set; }

    public async Task TransferAsync(CancellationToken cancellationToken)
    {
        var tenantIds = TenantRepository.GetAll().Where(t => t.IsActive).Select(t => t.Id).ToList();
        var failures = new List<Exception>();
        foreach (var tenantId in tenantIds)
        {
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                if (!await IsFeatureEnabledAsync(tenantId))
                {
                    continue;
                }

                int transferred;
                do
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    transferred = await TransferBatchAsync(tenantId, cancellationToken);
                }
                while (transferred >= _options.TransferBatchSize);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                Logger.Error($"Retention: transfer failed for Tenant {tenantId}.", ex);
                failures.Add(ex);
            }
        }

        if (failures.Count > 0)
        {
            throw new RetentionException(RetentionErrorCodes.TransferFailed, new AggregateException(failures));
        }
    }

    public async Task ProcessAsync(CancellationToken cancellationToken)
    {
        var resources = await GetResourcesAsync(cancellationToken);
        var failures = new List<Exception>();
        foreach (var tenant in resources.GroupBy(r => r.TenantId))
        {
            cancellationToken.ThrowIfCancellationRequested();
            try
            {
                if (!await IsFeatureEnabledAsync(tenant.Key))
                {
                    continue;
                }

                var args = new RetentionPolicyTaskArgs { ResourceIds = tenant.Select(r => r.ResourceId).Distinct().ToList() };
                await _backgroundTaskService.EnqueueAsync<THandler>(args, new BackgroundTaskOptions
                {
                    TenantId = new KeyValue(tenant.Key),
                    Priority = _options.WriteTaskPriority,
                    MaxRetries = _options.WriteTaskRetries,
                }, cancellationToken);
            }
            catch (Exception ex) when (ex is not OperationCanceledException)
            {
                Logger.Error($"Retention: processing failed for Tenant {tenant.Key}.", ex);
                failures.Add(ex);
            }
        }

        if (failures.Count > 0)
        {
            throw new RetentionException(RetentionErrorCodes.ProcessingFailed, new AggregateException(failures));
        }
    }

    /// <summary>
    /// The tenants' resources that have staged rows.
    /// </summary>
    protected abstract Task<List<ResourceIdentifier>> GetResourcesAsync(CancellationToken cancellationToken);

    protected abstract Task<bool> IsFeatureEnabledAsync(int tenantId);

    /// <summary>
    /// Stages one batch of the tenant's expired items; the number staged.
    /// </summary>
    protected abstract Task<int> TransferBatchAsync(int tenantId, CancellationToken cancellationToken);
}
