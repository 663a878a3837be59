/*
 * Builds EventHubListener instances, combining the connection string, consumer id and callback
 * given on each call with the scope factory, options and logger factory it holds for all
 * listeners.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;
using UiPath.TestManagementHub.Messaging.Abstractions;

namespace UiPath.TestManagementHub.OrchestratorEventHubMessaging
{
    public class EventHubListenerFactory : IListenerFactory
    {
        private readonly IServiceScopeFactory _serviceScopeFactory;
        private readonly IOptions<OrchestratorConfiguration> _eventHubConfig;
        private readonly ILoggerFactory _factory;

        public EventHubListenerFactory(
            IServiceScopeFactory serviceScopeFactory,
            IOptions<OrchestratorConfiguration> eventHubConfig,
            ILoggerFactory factory)
        {
            _serviceScopeFactory = serviceScopeFactory;
            _eventHubConfig = eventHubConfig;
            _factory = factory;
        }

        /// <summary>
        /// The consumerId argument becomes the listener's Event Hub consumer group; each call
        /// returns a new listener whose processor has not been started yet.
        /// </summary>
        public IListener CreateListener(string connectionString, string consumerId, Func<EventWrapper, CancellationToken, Task> listenerOnMessageReceived)
        {
            return new EventHubListener(connectionString, consumerId, _serviceScopeFactory, _eventHubConfig, listenerOnMessageReceived, _factory.CreateLogger<EventHubListener>());
        }
    }
}
