using System;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.Operations.Persistence;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.SimpleServiceBus.Messages;

namespace UiPath.TestManagementHub.Operations
{
    /// <summary>
    /// Writes each message of the service bus, as its raw subscribers get it (type name and JSON),
    /// into the operations log.
    /// </summary>
    public class LoggedMessageHandler : IHandle<RawMessage>, ISubscriberRegistrar
    {
        private readonly ISimpleServiceBus _simpleServiceBus;
        private readonly IServiceScopeFactory _serviceScopeFactory;

        public LoggedMessageHandler(ISimpleServiceBus simpleServiceBus, IServiceScopeFactory serviceScopeFactory)
        {
            _simpleServiceBus = simpleServiceBus;
            _serviceScopeFactory = serviceScopeFactory;
        }

        public async Task Handle(RawMessage message)
        {
            using var scope = _serviceScopeFactory.CreateScope();
            await using var dbContext = scope.ServiceProvider.GetRequiredService<OperationsDbContext>();
            dbContext.LoggedMessages.Add(new LoggedMessageEntity
            {
                Id = Guid.NewGuid(),
                CorrelationId = message.CorrelationId,
                Timestamp = message.Timestamp,
                MessageType = message.MessageType,
                SerializedMessage = message.SerializedMessage
            });
            await dbContext.SaveChangesAsync();
        }

        public void StartSubscribing() => _simpleServiceBus.SubscribeToRawMessages(this);

        public void StopSubscribing() => _simpleServiceBus.UnsubscribeFromRawMessages(this);
    }
}
