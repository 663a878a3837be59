using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using UiPath.TestManagementHub.Messaging.Abstractions;
using Xunit;

namespace Enterprise.Tests.P319;

public class ConsumerServiceTests
{
    private sealed class Listener : IListener
    {
        public Func<EventWrapper, CancellationToken, Task> OnMessage;
        public string ConnectionString, ConsumerId;
        public int Started, Stopped;
        public Task StartConsumingAsync(CancellationToken token = default) { Started++; return Task.CompletedTask; }
        public Task StopConsumingAsync(CancellationToken token = default) { Stopped++; return Task.CompletedTask; }
    }

    private sealed class ListenerFactory : IListenerFactory
    {
        public readonly List<Listener> Created = new();
        public IListener CreateListener(string connectionString, string consumerId, Func<EventWrapper, CancellationToken, Task> onMessage)
        {
            var listener = new Listener { ConnectionString = connectionString, ConsumerId = consumerId, OnMessage = onMessage };
            Created.Add(listener);
            return listener;
        }
    }

    private sealed class Consumer : ConsumerService
    {
        private readonly bool _enabled;
        public readonly List<EventWrapper> Processed = new();
        public Consumer(bool enabled, IListenerFactory factory)
            : base(NullLogger<IConsumerService>.Instance, "Endpoint=sb://queue", "tmh-consumer", factory) => _enabled = enabled;
        protected override bool IsEnabled => _enabled;
        protected override Task ProcessMessage(EventWrapper eventWrapper, CancellationToken token)
        {
            Processed.Add(eventWrapper);
            return Task.CompletedTask;
        }
    }

    [Fact]
    public async Task Start_ListensWithTheConsumersSettingsAndHandsEventsToProcessMessage()
    {
        var factory = new ListenerFactory();
        var consumer = new Consumer(true, factory);

        await consumer.StartAsync(CancellationToken.None);
        var listener = Assert.Single(factory.Created);
        var received = new EventWrapper { EventId = "1", EventName = "TestCaseCreated" };
        await listener.OnMessage(received, CancellationToken.None);
        await consumer.StopAsync(CancellationToken.None);

        Assert.Equal(("Endpoint=sb://queue", "tmh-consumer"), (listener.ConnectionString, listener.ConsumerId));
        Assert.Same(received, Assert.Single(consumer.Processed));
        Assert.Equal((1, 1), (listener.Started, listener.Stopped));
    }

    [Fact]
    public async Task DisabledConsumer_NeverListensAndStopsQuietly()
    {
        var factory = new ListenerFactory();
        var consumer = new Consumer(false, factory);

        await consumer.StartAsync(CancellationToken.None);
        await consumer.StopAsync(CancellationToken.None);

        Assert.Empty(factory.Created);
    }

    [Fact]
    public void EventWrapper_ToString_LeavesThePayloadOut()
    {
        var text = new EventWrapper { EventId = "1", EventName = "E", EventContent = "secret-payload" }.ToString();

        Assert.DoesNotContain("secret-payload", text);
        Assert.Contains("EventName: E", text);
    }
}
