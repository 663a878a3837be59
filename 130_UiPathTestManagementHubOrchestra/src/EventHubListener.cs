/*
 * Reads events from an Event Hub consumer group, turns each event body from JSON into an
 * EventWrapper and hands it to a callback supplied by the caller. The constructor builds two
 * clients through factories taken from a short-lived DI scope: a blob container client for
 * checkpoints and an EventProcessorClient. StartConsumingAsync makes sure the container exists,
 * attaches the event and error handlers and starts the processor, and StopConsumingAsync stops it
 * and detaches them. On a processor error, ErrorHandler restarts processing by stopping and
 * starting again, retrying at a fixed interval for a configured span. Each received event is
 * checkpointed whether or not the callback succeeded.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Azure.Messaging.EventHubs;
using Azure.Storage.Blobs;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Messaging.Abstractions;
using UiPath.TestManagementHub.OrchestratorEventHubMessaging.Services;

namespace UiPath.TestManagementHub.OrchestratorEventHubMessaging
{
    public class EventHubListener : IListener
    {
        /// <summary>
        /// With Ignore, a null JSON value leaves the matching EventWrapper member at its default
        /// instead of setting it to null.
        /// </summary>
        private static readonly JsonSerializerSettings EventWrapperSerializationSettings = new() { NullValueHandling = NullValueHandling.Ignore };
        /// <summary>
        /// Gets each deserialized envelope with the event's cancellation token; any exception it
        /// throws is logged and not rethrown.
        /// </summary>
        private readonly Func<EventWrapper, CancellationToken, Task> _callback;
        private readonly ILogger<EventHubListener> _logger;
        private readonly EventProcessorClient _processor;
        private readonly BlobContainerClient _storageClient;
        private readonly OrchestratorEventHubConfiguration _orchestratorEventHubConfig;

        public EventHubListener(
            string connectionString,
            string consumerGroup,
            IServiceScopeFactory serviceScopeFactory,
            IOptions<OrchestratorConfiguration> eventHubConfig,
            Func<EventWrapper, CancellationToken, Task> callback,
            ILogger<EventHubListener> logger)
        {
            _callback = callback;
            _logger = logger;
            // Only the OrchestratorEventHub section is kept; it supplies the storage settings, the
            // processor options and the retry timing.
            _orchestratorEventHubConfig = eventHubConfig.Value.OrchestratorEventHub;

            // The scope is disposed when the constructor returns; it is used only to resolve the
            // two factories, while the clients they build are kept in fields.
            using var scope = serviceScopeFactory.CreateScope();
            var checkpointStoreFactory = scope.ServiceProvider.GetRequiredService<ICheckpointStoreFactory>();
            var eventProcessorClientFactory = scope.ServiceProvider.GetRequiredService<IEventProcessorClientFactory>();
            _storageClient = checkpointStoreFactory.Create(_orchestratorEventHubConfig);
            _processor = eventProcessorClientFactory.Create(connectionString, consumerGroup, _storageClient, _orchestratorEventHubConfig, serviceScopeFactory);
        }

        public async Task StartConsumingAsync(CancellationToken stoppingCancellationToken = default)
        {
            _logger.LogInformation("Start processing in group: " + _processor.ConsumerGroup);

            // The checkpoint container must exist before the processor starts, because the
            // processor reads and writes its checkpoints there.
            await _storageClient.CreateIfNotExistsAsync(cancellationToken: stoppingCancellationToken);
            // Handlers are attached before StartProcessingAsync, which refuses to start with none;
            // StopConsumingAsync removes them again, so a restart does not attach them twice.
            _processor.ProcessEventAsync += ConsumeFromEventHub;
            _processor.ProcessErrorAsync += ErrorHandler;

            await _processor.StartProcessingAsync(stoppingCancellationToken);
        }

        public async Task StopConsumingAsync(CancellationToken stoppingCancellationToken = default)
        {
            if (_processor != null)
            {
                // The processor lets handlers be detached only after it has stopped, so the stop
                // must come first.
                await _processor.StopProcessingAsync(stoppingCancellationToken);

                _processor.ProcessEventAsync -= ConsumeFromEventHub;
                _processor.ProcessErrorAsync -= ErrorHandler;
            }
        }

        public async Task ErrorHandler(Azure.Messaging.EventHubs.Processor.ProcessErrorEventArgs args)
        {
            _logger.LogError(args.Exception, "Fatal exception in event hub message processing. Operation: '{args.Operation}' Partition: '{args.PartitionId}'. Retrying processing", args.Operation, args.PartitionId);

            // The number of attempts is the total time divided by the interval, plus one. For
            // example, a 60 second total with a 10 second interval gives 60 / 10 + 1 = 7 restart
            // attempts.
            double maxRetryCount = (_orchestratorEventHubConfig.RetryTotalTimeInSeconds / _orchestratorEventHubConfig.RetryTimeIntervalInSeconds) + 1;
            int currentRetry = 1;

            // If every attempt fails, the loop just ends and the failures are only logged.
            while (currentRetry <= maxRetryCount)
            {
                try
                {
                    // A successful restart ends the loop; a failure is logged and is followed by a
                    // wait of one interval before the next attempt.
                    await RestartConsumingAsync(args.CancellationToken);
                    _logger.LogInformation("Event hub message processing - Retry {currentRetry} of {maxRetryCount} successful", currentRetry, maxRetryCount);
                    break;
                }
                catch (Exception ex)
                {
                    _logger.LogError(ex, "Fatal exception in event hub message processing. Retry {currentRetry} of {maxRetryCount} failed.", currentRetry, maxRetryCount);
                    // If the error's token is cancelled, the delay throws and ErrorHandler ends
                    // with no further retries.
                    await Task.Delay(TimeSpan.FromSeconds(_orchestratorEventHubConfig.RetryTimeIntervalInSeconds), args.CancellationToken);
                } 
                currentRetry++;    
            }
        }

        /// <summary>
        /// Stopping first detaches the handlers, so StartConsumingAsync can attach them again
        /// exactly once.
        /// </summary>
        private async Task RestartConsumingAsync(CancellationToken restartCancellationToken = default)
        {
            await StopConsumingAsync(restartCancellationToken);
            await StartConsumingAsync(restartCancellationToken);
        }

        private async Task ConsumeFromEventHub(Azure.Messaging.EventHubs.Processor.ProcessEventArgs eventArgs)
        {
            try
            {
                // The processor can call this handler with no event, for example when its maximum
                // wait time passes with nothing received; in that case nothing is deserialized or
                // checkpointed.
                if (!eventArgs.HasEvent)
                {
                    return;
                }

                string rawEventHubMessage = eventArgs.Data.EventBody.ToString();

                // If deserialization or the callback fails, control goes to the catch below, so
                // one bad event does not halt the partition.
                EventWrapper eventEnvelope = JsonConvert.DeserializeObject<EventWrapper>(rawEventHubMessage, EventWrapperSerializationSettings);
                await _callback(eventEnvelope, eventArgs.CancellationToken);
            }
            catch (Exception ex)
            {
                // After the error is logged, control falls through to the checkpoint, so a failed
                // event is marked as done and this consumer group will not read it again.
                _logger.LogError(ex, "Error Processing message: '{eventArgs.Data.EventBody}' partition: '{eventArgs.Partition}; sequence number: '{eventArgs.Data.SequenceNumber}.", eventArgs.Data.EventBody, eventArgs.Partition, eventArgs.Data.SequenceNumber);
            }


            // ALWAYS checkpoint
            await eventArgs.UpdateCheckpointAsync(eventArgs.CancellationToken);

            // This is logged only after the checkpoint call has completed.
            _logger.LogDebug("Consumed message '{eventArgs.Data.EventBody}' sequence number: '{eventArgs.Data.SequenceNumber}.", eventArgs.Data.EventBody, eventArgs.Data.SequenceNumber);
        }
    }
}
