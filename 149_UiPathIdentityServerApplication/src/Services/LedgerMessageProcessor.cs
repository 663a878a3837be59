/*
 * Receives ledger messages, routes each one by event name prefix to one of five processing
 * services, and records success, failure and latency metrics. The constructor builds all
 * processors itself, sharing one logger and one feature flag monitor. OnMessagesReceivedAsync
 * returns true only when the chosen processor completes without throwing. Any exception, including
 * an unknown event name, returns false so the ledger can deliver the message again.
 */
using System.Diagnostics;
using AutoMapper;
using Duende.IdentityServer.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Options;
using UiPath.IdentityServer.Application.FeatureFlags;
using UiPath.IdentityServer.Application.Services.Interfaces;
using UiPath.IdentityServer.Application.Settings;
using UiPath.IdentityServer.Common;
using UiPath.IdentityServer.Directory.Abstractions.DataContracts;
using UiPath.IdentityServer.Infrastructure.Data.CosmosDb.Interfaces;
using UiPath.IdentityServer.Infrastructure.Telemetry;
using UiPath.Platform.Ledger.Common;
using UiPath.Platform.Logging.Abstractions;
using Group = UiPath.IdentityServer.Infrastructure.Data.Entities.Group;

namespace UiPath.IdentityServer.Application.Services
{
    public class LedgerMessageProcessor
    {
        private readonly IUiPathLogger<LedgerMessageProcessor> _logger;
        private readonly IIdentityTelemetryProvider _telemetryProvider;
        private readonly PublishToMessageBusService _publishToMessageBusService;
        private readonly UserOrgsMessageProcessingService _userOrgsMessageProcessingService;
        private readonly GroupCacheInvalidationMessageProcessingService _groupCacheInvalidationMessageProcessingService;
        private readonly ClientSecretToOrgnizationMappingMessageProcessingService _clientSecretToOrgnizationMappingMessageProcessingService;
        private readonly ClientIdToOrgnizationMappingMessageProcessingService _clientIdToOrgnizationMappingMessageProcessingService;

        public LedgerMessageProcessor(
            ICache<Group> cache,
            ICache<IEnumerable<Group>> listCache,
            ICache<IEnumerable<DirectoryGroup>> groupMembershipCache,
            IUiPathLogger<LedgerMessageProcessor> logger,
            IOptionsMonitor<IdentityFeatureFlags> featureFlagsMonitor,
            IUserOrganizationRepository userOrganizationRepository,
            IClientSecretToOrgnizationMappingRepository clientSecretToOrgnizationMappingRepository,
            IClientIdToOrgnizationMappingRepository clientIdToOrgnizationMappingRepository,
            IIdentityTelemetryProvider telemetryProvider,
            IConfiguration configuration,
            IServiceScopeFactory serviceScopeFactory,
            IMapper mapper,
            IHostEnvironment environment,
            IOptions<AppSettings> settings)
        {
            _logger = logger;
            _telemetryProvider = telemetryProvider;
            // The processors are created here rather than injected, so each lives exactly as long
            // as this processor and shares its logger.
            _publishToMessageBusService = new PublishToMessageBusService(featureFlagsMonitor, _logger, serviceScopeFactory, mapper, settings);
            _userOrgsMessageProcessingService = new UserOrgsMessageProcessingService(featureFlagsMonitor, _logger, userOrganizationRepository, configuration, environment);
            _groupCacheInvalidationMessageProcessingService = new GroupCacheInvalidationMessageProcessingService(cache, listCache, groupMembershipCache, featureFlagsMonitor, _logger);
            _clientSecretToOrgnizationMappingMessageProcessingService = new ClientSecretToOrgnizationMappingMessageProcessingService(featureFlagsMonitor, clientSecretToOrgnizationMappingRepository, _logger); ;
            _clientIdToOrgnizationMappingMessageProcessingService = new ClientIdToOrgnizationMappingMessageProcessingService(featureFlagsMonitor, clientIdToOrgnizationMappingRepository, _logger); ;
        }

        public virtual async Task<bool> OnMessagesReceivedAsync(LedgerMessage msg)
        {
            // A null message or entity is rejected before any scope or telemetry dictionary is
            // built, because both read fields of the entity.
            if (msg == null)
            {
                _logger.LogError("OnMessagesReceivedAsync: Message msg is null.");

                _telemetryProvider.TrackMetric("Identity.LedgerMessageProcessingFail", 1);

                return false;
            }

            if (msg.Entity == null)
            {
                _logger.LogError("OnMessagesReceivedAsync: Message Entity is null for the message {msg}", msg.MessageId.AsNotPii());

                _telemetryProvider.TrackMetric("Identity.LedgerMessageProcessingFail", 1);

                return false;
            }

            // These dimensions are attached to the failure and latency metrics, but not to the
            // success count.
            var ledgerMessageTelemetry = new Dictionary<string, string>
            {
                { "SubscriberId", msg.SubscriberId },
                { "ClientId", msg.ClientId },
                { "MessageId", msg.MessageId.ToString() },
                { "EntityId", msg.Entity.EntityId }
            };

            using (_logger.BeginScope("SubscriberId - {subscriberId}, ClientId - {clientId}, MessageId - {messageId}, EntityId - {entityId}",
                msg.SubscriberId.AsNotPii(), msg.ClientId.AsNotPii(), msg.MessageId.ToString().AsNotPii(), msg.Entity.EntityId.AsNotPii()))
            {
                var stopWatch = Stopwatch.StartNew();

                string? processorName = null;
                try
                {
                    _logger.LogInformation("Successfully received Ledger message - {messageId} with entity id - {entityId} and message - {message}", msg.MessageId.AsNotPii(), msg.Entity.EntityId.AsNotPii(), msg.Entity.CustomData.AsPii());

                    // Resolution is inside the try so that an unknown event name takes the same
                    // failure path as a processor exception.
                    var ledgerOnMessagesReceivedActionService = ResolveLedgerOnMessagesReceivedActionByEntity(msg.Entity);

                    if (ledgerOnMessagesReceivedActionService == null)
                    {
                        throw new LedgerException("EventName is unexpected. Can not consume the Ledger message.");
                    }

                    // The processor's type name becomes part of each metric name, for example
                    // "Identity.LedgerProcess.UserOrgsMessageProcessingService.Success".
                    processorName = ledgerOnMessagesReceivedActionService.GetType().Name;

                    // The bool returned by the processor is not inspected; completing without an
                    // exception counts as success.
                    await ledgerOnMessagesReceivedActionService.ProcessMessageAsync(msg.Entity);

                    _telemetryProvider.TrackMetric($"Identity.LedgerProcess.{processorName}.Success", 1);

                    return true;
                }
                catch (Exception e)
                {
                    // If resolution failed, processorName is still null and interpolates as empty,
                    // giving the metric name "Identity.LedgerProcess..Fail".
                    _telemetryProvider.TrackMetric($"Identity.LedgerProcess.{processorName}.Fail", 1, ledgerMessageTelemetry);

                    _logger.LogError(e, "OnMessagesReceivedAsync: Unexpected exception.");

                    return false; // return false so that the ledger event message is processed again
                }
                finally
                {
                    // The finally block runs after both the success and failure returns, so
                    // latency is recorded for every message that reaches the try.
                    stopWatch.Stop();

                    // SyncLatency measures from the entity's creation time to now, covering the
                    // time spent in the ledger as well as the processing here; for example, an
                    // entity created 2.5 seconds ago gives 2500 ms.
                    var timeDifference = DateTime.UtcNow.Subtract(msg.Entity.CreationTime);

                    _telemetryProvider.TrackMetric($"Identity.LedgerProcess.{processorName}.Latency", stopWatch.ElapsedMilliseconds, ledgerMessageTelemetry);

                    _telemetryProvider.TrackMetric($"Identity.LedgerProcess.{processorName}.SyncLatency", timeDifference.TotalMilliseconds, ledgerMessageTelemetry);
                }
            }
        }

        private ILedgerMessageProcessingService? ResolveLedgerOnMessagesReceivedActionByEntity(Platform.Ledger.Model.UiLedger uiLedgerEntity)
        {
            _logger.LogDebug("Ledger message event name is {eventName}.", uiLedgerEntity.EventName?.AsNotPii());

            var eventName = uiLedgerEntity.EventName;

            if (eventName == null)
            {
                return null;
            }

            // Event names are matched against lowercase prefixes in this order and the first match
            // wins; "usergroup.added", say, fails the "userdto" and "userpartition" checks and
            // reaches the group cache branch.
            if (eventName.StartsWith("UserDto".ToLower()))
            {
                return _publishToMessageBusService;
            }
            else if (eventName.StartsWith("UserPartition".ToLower()))
            {
                return _userOrgsMessageProcessingService;
            }
            else if (eventName.StartsWith("Group".ToLower()) || eventName.StartsWith("UserGroup".ToLower()))
            {
                return _groupCacheInvalidationMessageProcessingService;
            }
            else if (eventName.StartsWith("ClientSecret".ToLower()))
            {
                return _clientSecretToOrgnizationMappingMessageProcessingService;
            }
            else if (eventName.StartsWith("ExternalClient".ToLower()))
            {
                return _clientIdToOrgnizationMappingMessageProcessingService;
            }
            else
            {
                // Returning null makes the caller throw a LedgerException, so the message is
                // retried rather than dropped.
                return null;
            }
        }
    }
}
