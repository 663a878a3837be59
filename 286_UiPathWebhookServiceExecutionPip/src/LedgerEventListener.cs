using System;
using System.Threading;
using System.Threading.Tasks;
using DataAccess.Ledger;
using DataAccess.Ledger.Common;
using DataAccess.Ledger.Config;
using DataAccess.Ledger.Interfaces;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using UiPath.WebhookService.Domain;
using UiPath.WebhookService.ExecutionPipeline.Interfaces;
using UiPath.WebhookService.Health;
using UiPath.WebhookService.Telemetry;

namespace UiPath.WebhookService.ExecutionPipeline
{
	/// <summary>
	/// Feeds the buffer from the ledger: the subscriber <see cref="SubscriberId"/> of the ledger configuration
	/// listens on the ledger's default topic, and each message's webhook event is appended to the buffer.
	/// </summary>
	public sealed class LedgerEventListener : IHostedService
	{
		public const string SubscriberId = "WebhookServiceSubscriber";

		private readonly ILedgerSubscriber _subscriber;
		private readonly IEventDtoProducer _producer;
		private readonly IWebhookEventBuffer _buffer;
		private readonly ITelemetryRecorder _telemetryRecorder;
		private readonly IServiceHealth _serviceHealth;
		private readonly ILogger<LedgerEventListener> _logger;

		public LedgerEventListener(LedgerFactory ledgerFactory, IEventDtoProducer producer, IWebhookEventBuffer buffer,
			ITelemetryRecorder telemetryRecorder, IServiceHealth serviceHealth, ILogger<LedgerEventListener> logger)
		{
			_subscriber = ledgerFactory.GetNewLedgerSubscriber(SubscriberId)
				?? throw new InvalidOperationException($"The ledger subscriber {SubscriberId} is not configured");
			_producer = producer;
			_buffer = buffer;
			_telemetryRecorder = telemetryRecorder;
			_serviceHealth = serviceHealth;
			_logger = logger;
		}

		public async Task StartAsync(CancellationToken cancellationToken)
		{
			var topic = LedgerManagerRedisConfiguration.DefaultTopicNameDefinition;
			_subscriber.Subscribe(new[] { new LedgerTopic { TopicName = topic, EntityType = topic } }, OnMessageReceived);

			if (await _subscriber.StartAsync(cancellationToken) != LedgerTaskStatus.Success)
			{
				throw new InvalidOperationException($"The ledger subscriber {SubscriberId} could not start");
			}
		}

		public Task StopAsync(CancellationToken cancellationToken) => _subscriber.StopAsync(cancellationToken);

		private Task<bool> OnMessageReceived(LedgerMessage message)
		{
			var telemetry = new WebhookEventTelemetry(message.Entity.LedgerId.ToString(), message.SubscriberId, message.Entity.EntityName,
				_telemetryRecorder, _serviceHealth);
			telemetry.RecordMessageReceived();

			try
			{
				return Task.FromResult(_buffer.Append(_producer.Create(message.Entity, telemetry)));
			}
			catch (Exception e)
			{
				// The producer has recorded the failed event.
				_logger.LogWarning(e, "Ledger message {LedgerId} gives no webhook event", message.Entity.LedgerId);
				return Task.FromResult(false);
			}
		}
	}
}
