using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.SimpleServiceBus;
using UiPath.TestManagementHub.SimpleServiceBus.Messages;
using Xunit;

namespace Enterprise.Tests.P214;

public class SimpleServiceBusTests
{
    public class Happened : EventBase { public string What { get; set; } }
    public class Other : EventBase { }
    public class DoIt : CommandBase { }
    public class DoInDomain : DomainCommandBase { public override string Domain { get; set; } }

    private sealed class Listener : BaseEventHandler, IHandle<Happened>, IHandle<Other>
    {
        public readonly List<IMessage> Seen = new();
        public Listener(ISimpleServiceBus bus) : base(bus) { }
        public Task Handle(Happened message) { Seen.Add(message); return Task.CompletedTask; }
        public Task Handle(Other message) { Seen.Add(message); return Task.CompletedTask; }
    }

    private sealed class Doer : BaseProcessManager, ICommandHandler<DoIt>
    {
        public int Count;
        public Doer(ISimpleServiceBus bus) : base(bus) { }
        public Task Handle(DoIt message) { Count++; return Task.CompletedTask; }
    }

    private sealed class DomainDoer : IDomainSubscriber<DoInDomain>
    {
        public string Domain { get; init; }
        public int Count;
        public Task Handle(DoInDomain message) { Count++; return Task.CompletedTask; }
    }

    private sealed class Monitor : IHandle<RawMessage>
    {
        public readonly List<RawMessage> Seen = new();
        public Task Handle(RawMessage message) { Seen.Add(message); return Task.CompletedTask; }
    }

    [Fact]
    public async Task Published_event_reaches_every_subscribed_handler_until_it_stops()
    {
        var bus = SimpleServiceBusImpl.CreateSimpleServiceBus();
        var first = new Listener(bus);
        var second = new Listener(bus);
        await new HandlerRegistrationHostedService(new ISubscriberRegistrar[] { first, second }).StartAsync(default);

        await bus.Publish(new Happened { What = "a" });
        await bus.Publish(new Other());
        first.StopSubscribing();
        await bus.Publish(new Happened { What = "b" });

        Assert.Equal(2, first.Seen.Count);
        Assert.Equal(new[] { "a", "b" }, second.Seen.OfType<Happened>().Select(h => h.What));
    }

    [Fact]
    public async Task Command_goes_to_one_handler_and_is_dropped_or_refused_without_one()
    {
        var bus = SimpleServiceBusImpl.CreateSimpleServiceBus();
        await bus.Send(new DoIt());

        var doer = new Doer(bus);
        var other = new Doer(bus);
        doer.StartSubscribing();
        other.StartSubscribing();
        await bus.Send(new DoIt());
        Assert.Equal(1, doer.Count + other.Count);

        doer.StopSubscribing();
        other.StopSubscribing();
        await Assert.ThrowsAsync<InvalidOperationException>(() => bus.Send(new DoIt()));
    }

    [Fact]
    public async Task Domain_command_goes_to_its_domain_handler()
    {
        var bus = SimpleServiceBusImpl.CreateSimpleServiceBus();
        var jira = new DomainDoer { Domain = "jira" };
        var xray = new DomainDoer { Domain = "xray" };
        bus.Subscribe<DoInDomain>(jira);
        bus.Subscribe<DoInDomain>(xray);

        await bus.Send(new DoInDomain { Domain = "xray" });

        Assert.Equal((0, 1), (jira.Count, xray.Count));
    }

    [Fact]
    public void Subscriber_of_another_type_is_refused()
    {
        var bus = SimpleServiceBusImpl.CreateSimpleServiceBus();
        Assert.Throws<InvalidOperationException>(() => bus.Subscribe<DoIt>(new Monitor()));
    }

    [Fact]
    public async Task Raw_monitor_sees_each_message_serialized()
    {
        var bus = SimpleServiceBusImpl.CreateSimpleServiceBus();
        var monitor = new Monitor();
        bus.SubscribeToRawMessages(monitor);
        var correlationId = Guid.NewGuid();

        await bus.Publish(new Happened { What = "x", CorrelationId = correlationId });

        var raw = Assert.Single(monitor.Seen);
        Assert.Equal(correlationId, raw.CorrelationId);
        Assert.Equal(typeof(Happened).ToString(), raw.MessageType);
        Assert.Contains("\"What\":\"x\"", raw.SerializedMessage);
    }
}
