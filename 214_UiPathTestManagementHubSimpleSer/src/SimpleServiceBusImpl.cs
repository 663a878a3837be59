/*
 * In-process message bus that keeps subscribers in concurrent dictionaries used as sets and
 * delivers by awaiting handlers one after another. Subscribe files a subscriber under a per-type
 * list, or a per-type-and-domain list for domain subscribers. SendMessage first hands a JSON
 * envelope to every raw subscriber and then picks the list for the message. Publish awaits every
 * subscriber in that list, while Send calls only the first one enumerated.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Common.Messaging;
using Newtonsoft.Json;
using UiPath.TestManagementHub.SimpleServiceBus.Messages;

namespace UiPath.TestManagementHub.SimpleServiceBus;

public class SimpleServiceBusImpl : ISimpleServiceBus
{
    /// <summary>
    /// The byte value is a placeholder; only the keys matter, so a subscriber appears at most once
    /// per list.
    /// </summary>
    private class Subscribers<T> where T : IMessage
    {
        public Subscribers()
        {
            SubscriberList = new ConcurrentDictionary<ISubscriber<T>, byte>();
        }

        public ConcurrentDictionary<ISubscriber<T>, byte> SubscriberList { get; private set; }
    }

    private sealed class DomainSubscribers<T> : Subscribers<T> where T : IMessage
    {
        public DomainSubscribers(string domain)
        {
            Domain = domain;
        }

        public string Domain { get; }
    }

    /// <summary>
    /// Both registries hold Subscribers&lt;T&gt; instances as keys for many different T; lookups
    /// scan them and match by runtime type, and the first also matches by domain.
    /// </summary>
    private readonly ConcurrentDictionary<object, byte> _domainSubscribers;
    private readonly ConcurrentDictionary<object, byte> _subscribers;
    private readonly ConcurrentDictionary<ISubscriber<RawMessage>, byte> _rawMessageSubscribers;

    private SimpleServiceBusImpl()
    {
        _domainSubscribers = new ConcurrentDictionary<object, byte>();
        _subscribers = new ConcurrentDictionary<object, byte>();
        _rawMessageSubscribers = new ConcurrentDictionary<ISubscriber<RawMessage>, byte>();
    }

    /// <summary>
    /// Returns the process-wide bus built when the type is initialised; CreateSimpleServiceBus
    /// gives a separate bus with empty registries.
    /// </summary>
    public static SimpleServiceBusImpl GetInstance()
    {
        return _uISimpleServiceBusInstance;
    }

    public static SimpleServiceBusImpl CreateSimpleServiceBus()
    {
        return new SimpleServiceBusImpl();
    }

    public Task Publish<T>(IEvent message) where T : IEvent
    {
        return SendMessage<T>(message);
    }

    public Task Send<T>(ICommand message) where T : ICommand
    {
        return SendMessage<T>(message, true);
    }

    public void Subscribe<T>(object subscriber) where T : IMessage
    {
        if (subscriber is not ISubscriber<T>)
        {
            throw new InvalidOperationException($"Cannot subscribe {subscriber} to type {typeof(T)}");
        }

        var domainSubscriber = subscriber as IDomainSubscriber<T>;
        if (domainSubscriber is not null && string.IsNullOrWhiteSpace(domainSubscriber.Domain))
        {
            // Do not subscribe as we'll never receive a message.
            return;
        }

        // Reuses the existing list for T, or for T and this domain, or creates and registers one;
        // domain names match case-sensitively.
        var subscribers =
        (
            domainSubscriber is null
            ? GetSubscribersOfType<T>() ?? TryAddNewSubscriber(_subscribers, new Subscribers<T>())
            : GetDomainSubscribersOfType<T>(domainSubscriber.Domain) ?? TryAddNewSubscriber(_domainSubscribers, new DomainSubscribers<T>(domainSubscriber.Domain))
        );

        var sub = (ISubscriber<T>)subscriber;
        if (!subscribers.SubscriberList.ContainsKey(sub))
        {
            subscribers.SubscriberList.TryAdd(sub, 0);
        }
    }

    public void SubscribeToRawMessages(IHandle<RawMessage> subscriber)
    {
        _rawMessageSubscribers.TryAdd(subscriber, 0);
    }

    public void UnsubscribeFromRawMessages(IHandle<RawMessage> subscriber)
    {
        _rawMessageSubscribers.TryRemove(subscriber, out _);
    }

    public void Unsubscribe<T>(object subscriber) where T : IMessage
    {
        // Looks in the same list Subscribe would have chosen; if none exists, the subscriber was
        // never registered and nothing happens.
        Subscribers<T> subscribers = subscriber is IDomainSubscriber<T> domainSubscriber
            ? GetDomainSubscribersOfType<T>(domainSubscriber.Domain)
            : GetSubscribersOfType<T>();

        if (subscribers is null)
        {
            return;
        }


        var sub = (ISubscriber<T>)subscriber;
        if (subscribers.SubscriberList.ContainsKey(sub))
        {
            subscribers.SubscriberList.TryRemove(sub, out _);
        }
    }

    private Subscribers<T> GetDomainSubscribersOfType<T>(string domain) where T : IMessage
    {
        return (Subscribers<T>)_domainSubscribers.Select(s => s.Key)
            .FirstOrDefault(s => s is DomainSubscribers<T> tSubscriber && tSubscriber.Domain.Equals(domain));
    }

    private Subscribers<T> GetSubscribersOfType<T>() where T : IMessage
    {
        return (Subscribers<T>)_subscribers.Select(s => s.Key)
            .FirstOrDefault(s => s is Subscribers<T>);
    }

    private async Task SendMessage<T>(IMessage message, bool sendOnlyToFirstSubscriber = false) where T : IMessage
    {
        // Raw subscribers are awaited before typed handlers, so a failure there stops the typed
        // dispatch.
        if (!_rawMessageSubscribers.IsEmpty)
        {
            await SendRawMessage(message);
        }

        // Only IDomainCommand messages use domain lists: for one with Domain "x", a
        // DomainSubscribers<T> for "x" wins; otherwise the plain list for T is used.
        Subscribers<T> subscribers = message is IDomainCommand domainMessage
            ? GetDomainSubscribersOfType<T>(domainMessage.Domain)
                ?? GetSubscribersOfType<T>()
            : GetSubscribersOfType<T>();

        // With no list for T the message is dropped silently, even by Send; the throw below fires
        // only when a list exists but is empty, as after all its subscribers unsubscribed.
        if (subscribers is null)
        {
            return;
        }

        if (sendOnlyToFirstSubscriber)
        {
            // ConcurrentDictionary gives no ordering guarantee, so registration order does not
            // decide which of several subscribers gets the command.
            var subscriber = subscribers.SubscriberList
                .Select(s => s.Key)
                .FirstOrDefault();

            if (subscriber is null)
            {
                throw new InvalidOperationException("No subscriber for message " + message.GetType().Name + (message is IDomainCommand domainCmd ? $" Domain: {domainCmd.Domain}" : string.Empty));
            }

            // The cast to T throws InvalidCastException if the message is not a T, since Publish
            // and Send accept any event or command.
            await subscriber.Handle((T)message);
        }
        else
        {
            foreach (var subscriber in subscribers.SubscriberList)
            {
                // Handlers run one at a time, and an exception from one skips the rest.
                await subscriber.Key.Handle((T)message);
            }
        }
    }

    private async Task SendRawMessage(IMessage message)
    {
        // MessageType uses Type.ToString, which gives the namespace-qualified name, and the
        // message is serialized by its runtime type.
        var rawMessage = new RawMessage
        {
            CorrelationId = message.CorrelationId,
            Timestamp = DateTime.UtcNow,
            SerializedMessage = JsonConvert.SerializeObject(message),
            MessageType = message.GetType().ToString()
        };

        foreach (var sub in _rawMessageSubscribers)
        {
            await sub.Key.Handle(rawMessage);
        }
    }

    private static Subscribers<T> TryAddNewSubscriber<T>(ConcurrentDictionary<object, byte> subscribersDictionary, Subscribers<T> subscribers) where T : IMessage
    {
        subscribersDictionary.TryAdd(subscribers, 0);

        return subscribers;
    }

    private static SimpleServiceBusImpl _uISimpleServiceBusInstance = CreateSimpleServiceBus();
}
