using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Abp.Dependency;
using Azure.Messaging.ServiceBus;
using Castle.Core.Logging;
using Microsoft.Extensions.Options;
using Newtonsoft.Json;

namespace UiPath.Orchestrator.ServiceBus.Core
{
    /// <summary>
    /// Runs one processor per listener on the configured namespace. Each message's body is read as
    /// the listener's event type and handed to the handler resolved for that type; a message whose
    /// handler throws is not completed, so the bus delivers it again.
    /// </summary>
    public class ServiceBusWorkerManager : IServiceBusWorkerManager, IDisposable
    {
        private readonly IIocResolver _iocResolver;
        private readonly ServiceBusConfiguration _configuration;
        private readonly List<ServiceBusProcessor> _processors = new();
        private ServiceBusClient _client;

        public ServiceBusWorkerManager(IIocResolver iocResolver, IOptions<ServiceBusConfiguration> configuration)
        {
            _iocResolver = iocResolver;
            _configuration = configuration.Value;
        }

        public ILogger Logger { get; set; } = NullLogger.Instance;

        public void AddConnection<TEvent>(ServiceBusListenerConfig config)
            where TEvent : IServiceBusEvent
        {
            if (string.IsNullOrEmpty(_configuration.ConnectionString))
            {
                Logger.Warn($"No service bus connection string is configured: the '{config.Name}' listener does not start.");
                return;
            }

            _client ??= new ServiceBusClient(_configuration.ConnectionString);
            var processor = _client.CreateProcessor(config.Topic, config.Subscription);
            processor.ProcessMessageAsync += args => HandleMessageAsync<TEvent>(config, args.Message.Body.ToString(), args.CancellationToken);
            processor.ProcessErrorAsync += args =>
            {
                Logger.Error($"{config.TelemetryOperationName}: the '{config.Name}' listener failed on {args.EntityPath}.", args.Exception);
                return Task.CompletedTask;
            };
            processor.StartProcessingAsync().GetAwaiter().GetResult();
            _processors.Add(processor);
            Logger.Info($"The '{config.Name}' listener reads topic '{config.Topic}', subscription '{config.Subscription}'.");
        }

        internal async Task HandleMessageAsync<TEvent>(ServiceBusListenerConfig config, string body, CancellationToken ctx)
            where TEvent : IServiceBusEvent
        {
            var serviceBusEvent = JsonConvert.DeserializeObject<TEvent>(body);
            using var handler = _iocResolver.ResolveAsDisposable<IServiceBusEventHandler<TEvent>>();
            await handler.Object.HandleAsync(serviceBusEvent, ctx);
            Logger.Debug($"{config.TelemetryOperationName}: a '{config.Name}' message was handled.");
        }

        public void Dispose()
        {
            foreach (var processor in _processors)
            {
                processor.DisposeAsync().AsTask().GetAwaiter().GetResult();
            }

            _processors.Clear();
            _client?.DisposeAsync().AsTask().GetAwaiter().GetResult();
        }
    }
}
