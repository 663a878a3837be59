/*
 * Subscribes to SQL-backed ledger topics when the ingestion feature flag is on, and applies
 * incoming tag update and delete events through a tags manager. StartAsync builds the subscriber,
 * registers OnMessageReceivedAsync as the batch callback and starts it with the configured
 * options. StopAsync stops the subscriber only if it was created. Each batch runs inside one
 * telemetry operation and one service scope, and each message is completed in its own unit of work
 * before its ledger id is reported back.
 */
using System.Collections.Generic;
using System.Globalization;
using Abp.Domain.Uow;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using UiPath.Orchestrator.Core.Extensions;
using UiPath.Orchestrator.Core.FeatureFlags;
using UiPath.Orchestrator.Core.Interfaces;
using UiPath.Orchestrator.ResourceCatalog.Dto;
using UiPath.Orchestrator.ResourceCatalog.Extensions;
using UiPath.Orchestrator.Telemetry.Abstractions;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Ledger.Config;
using UiPath.Platform.Ledger.Extensions;
using UiPath.Platform.Ledger.Interfaces;
using UiPath.Platform.Ledger.Managers;
using UiPath.Platform.Ledger.Subscribers;

namespace UiPath.Orchestrator.ResourceCatalog;

public class ResourceCatalogIngesterService : IHostedService
{
    /// <summary>
    /// Passed to the topic factory to choose which topics this subscriber reads.
    /// </summary>
    private const string LedgerComponentId = "ResourceCatalogIngester";

    private readonly IServiceProvider _serviceProvider;
    private readonly IUnitOfWorkManager _unitOfWorkManager;
    private readonly IUiFeatureChecker _featureChecker;
    private readonly ILedgerTopicFactory _ledgerTopicFactory;
    private readonly IOptions<LedgerSubscriberSqlConfiguration> _config;
    private readonly ITelemetryProvider _telemetryProvider;
    private readonly ILoggerFactory _loggerFactory;
    private readonly Microsoft.Extensions.Logging.ILogger _logger;
    /// <summary>
    /// Stays null when the feature flag is off, which is why StopAsync checks it.
    /// </summary>
    private ILedgerSubscriber? _ledgerSubscriber;

    public ResourceCatalogIngesterService(IServiceProvider serviceProvider,
        IUnitOfWorkManager unitOfWorkManager,
        IUiFeatureChecker featureChecker,
        ILedgerTopicFactory ledgerTopicFactory, IOptions<LedgerSubscriberSqlConfiguration> config,
        ITelemetryProvider telemetryProvider, ILoggerFactory loggerFactory)
    {
        _serviceProvider = serviceProvider;
        _unitOfWorkManager = unitOfWorkManager;
        _featureChecker = featureChecker;
        _ledgerTopicFactory = ledgerTopicFactory;
        _config = config;
        _telemetryProvider = telemetryProvider;
        _loggerFactory = loggerFactory;
        _logger = loggerFactory.CreateLogger<ResourceCatalogIngesterService>();
    }

    public async Task StartAsync(CancellationToken cancellationToken)
    {
        try
        {
            var rcsIngestion = await _featureChecker.IsApplicationFeatureEnabledAsync("ResourceCatalogService.Ingestion.Enabled");
            if (!rcsIngestion)
            {
                // Returning here creates no subscriber, so StopAsync later does nothing.
                return;
            }

            var ledgerManager = new LedgerManagerSql(_loggerFactory.CreateLogger<LedgerManagerSql>());
            _ledgerSubscriber = new LedgerSubscriberSql(ledgerManager, _loggerFactory.CreateLogger<LedgerSubscriberSql>());
            var topics = _ledgerTopicFactory.Create(LedgerComponentId);
            // The callback has to be registered before the subscriber starts; it returns the
            // ledger ids it finished.
            _ledgerSubscriber!.BatchSubscribe(topics, OnMessageReceivedAsync);

            var startStatus = await _ledgerSubscriber.StartWithOptionsAsync(_config.Value, cancellationToken);
            // A non-success status is only logged, not thrown, so the host keeps running without
            // ingestion.
            if (startStatus != LedgerTaskStatus.Success)
            {
                _logger.LogError("Could not start resource catalog ingester");
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Unable to start the resource catalog ingester");
            throw;
        }
    }

    public async Task StopAsync(CancellationToken cancellationToken)
    {
        if (_ledgerSubscriber is not null)
        {
            await _ledgerSubscriber.StopAsync(cancellationToken);
        }
    }

    /// <summary>
    /// Handles messages in order and stops at the first failure. With three messages where the
    /// second fails, only the first id comes back, and the second and third are left unreported.
    /// </summary>
    private async Task<IEnumerable<long>> OnMessageReceivedAsync(IEnumerable<LedgerMessage> messages)
    {
        var processedLedgerIds = new List<long>();

        await _telemetryProvider.TrackOperationAsync(new OperationOptions
        {
            OperationName = "ResourceCatalogIngesterService MessageReceived",
            TelemetryScope = TelemetryOperationScope.StandaloneOperation
        }, async () =>
        {
            // One scope per batch, so every message in the batch shares the same tags manager.
            using var scope = _serviceProvider.CreateScope();
            var tagsManager = scope.ServiceProvider.GetRequiredService<ITagsManager>();

            foreach (var message in messages)
            {
                var ledgerEntity = message.Entity;

                try
                {
                    // Each message gets its own unit of work, so one failure does not affect
                    // messages already completed.
                    using var unitOfWork = _unitOfWorkManager.Begin();
                    // The disposable is held until the unit of work is disposed, keeping tenant
                    // filters off for the whole handling of the message.
                    using var _ = _unitOfWorkManager.Current.DisableTenantFilters();

                    // Lowercasing with the invariant culture lets "Tags.Update" match
                    // "tags.update".
                    var eventName = ledgerEntity.EventName.ToLower(CultureInfo.InvariantCulture);
                    switch (eventName)
                    {
                        case "tags.update":
                            await HandleAsync<EntityUpdatedDto<ResourceCatalogService.Client.Models.TagModel>>(ledgerEntity, tag => tagsManager.UpdateTagAsync(tag.Old, tag.New));
                            break;
                        case "tags.delete":
                            await HandleAsync<ResourceCatalogService.Client.Models.TagModel>(ledgerEntity, tag => tagsManager.DeleteTagAsync(tag));
                            break;
                        default:
                            // Unknown event names land in the catch below and end the batch.
                            throw new NotImplementedException();
                    }

                    // Skipped when the handler throws, so the unit of work is disposed without
                    // completing.
                    await unitOfWork.CompleteAsync();
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Failed to ingest RCS event ({}) due to : {}", ledgerEntity.LedgerId,
                        ex.Message);
                    // This exits the whole batch lambda, not just this message, so the ids
                    // gathered so far are returned.
                    return;
                }

                // Added only after a successful completion.
                processedLedgerIds.Add(ledgerEntity.LedgerId);
            }
        });

        return processedLedgerIds;
    }

    /// <summary>
    /// Deserializes the entity's CustomData JSON into T and passes the result to the action.
    /// </summary>
    private static async Task HandleAsync<T>(Platform.Ledger.Model.UiLedger ledgerEntity, Func<T,Task> action)
    {
        var entity = JsonConvert.DeserializeObject<T>(ledgerEntity.CustomData) !;
        await action(entity);
    }
}
