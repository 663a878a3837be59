// Stand-in for the application framework's in-process event bus (not served for .NET Framework).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Abp.Events.Bus.Handlers;

namespace Abp.Events.Bus
{
    public interface IEventData
    {
        DateTime EventTime { get; set; }
        object EventSource { get; set; }
    }

    [Serializable]
    public abstract class EventData : IEventData
    {
        protected EventData()
        {
            EventTime = Timing.Clock.Now;
        }

        public DateTime EventTime { get; set; }
        public object EventSource { get; set; }
    }

    public interface IEventBus
    {
        IDisposable Register<TEventData>(Action<TEventData> action) where TEventData : IEventData;
        IDisposable Register<TEventData>(IEventHandler<TEventData> handler) where TEventData : IEventData;
        void Unregister<TEventData>(IEventHandler<TEventData> handler) where TEventData : IEventData;
        void Trigger<TEventData>(TEventData eventData) where TEventData : IEventData;
        void Trigger<TEventData>(object eventSource, TEventData eventData) where TEventData : IEventData;
        Task TriggerAsync<TEventData>(TEventData eventData) where TEventData : IEventData;
    }

    /// <summary>
    /// Calls the handlers registered for the event's type and its base types.
    /// </summary>
    public class EventBus : IEventBus
    {
        public static EventBus Default { get; } = new EventBus();

        private readonly ConcurrentDictionary<Type, List<Action<object>>> _handlers = new ConcurrentDictionary<Type, List<Action<object>>>();

        public IDisposable Register<TEventData>(Action<TEventData> action) where TEventData : IEventData
        {
            Action<object> wrapped = e => action((TEventData)e);
            var list = _handlers.GetOrAdd(typeof(TEventData), t => new List<Action<object>>());
            lock (list)
                list.Add(wrapped);
            return new Domain.Uow.DisposeAction(() => { lock (list) list.Remove(wrapped); });
        }

        private readonly ConcurrentDictionary<object, IDisposable> _registeredHandlers = new ConcurrentDictionary<object, IDisposable>();

        public IDisposable Register<TEventData>(IEventHandler<TEventData> handler) where TEventData : IEventData
        {
            var registration = Register<TEventData>(handler.HandleEvent);
            _registeredHandlers[handler] = registration;
            return registration;
        }

        public void Unregister<TEventData>(IEventHandler<TEventData> handler) where TEventData : IEventData
        {
            if (_registeredHandlers.TryRemove(handler, out var registration))
                registration.Dispose();
        }

        public void Trigger<TEventData>(TEventData eventData) where TEventData : IEventData => Trigger(null, eventData);

        public void Trigger<TEventData>(object eventSource, TEventData eventData) where TEventData : IEventData
        {
            eventData.EventSource = eventSource;
            foreach (var pair in _handlers.Where(p => p.Key.IsInstanceOfType(eventData)).ToList())
            {
                List<Action<object>> copy;
                lock (pair.Value)
                    copy = pair.Value.ToList();
                foreach (var handler in copy)
                    handler(eventData);
            }
        }

        public Task TriggerAsync<TEventData>(TEventData eventData) where TEventData : IEventData
        {
            Trigger(eventData);
            return Task.FromResult(0);
        }
    }

    public class NullEventBus : IEventBus
    {
        public static NullEventBus Instance { get; } = new NullEventBus();

        public IDisposable Register<TEventData>(Action<TEventData> action) where TEventData : IEventData => new Domain.Uow.DisposeAction(null);
        public IDisposable Register<TEventData>(IEventHandler<TEventData> handler) where TEventData : IEventData => new Domain.Uow.DisposeAction(null);
        public void Unregister<TEventData>(IEventHandler<TEventData> handler) where TEventData : IEventData { }
        public void Trigger<TEventData>(TEventData eventData) where TEventData : IEventData { }
        public void Trigger<TEventData>(object eventSource, TEventData eventData) where TEventData : IEventData { }
        public Task TriggerAsync<TEventData>(TEventData eventData) where TEventData : IEventData => Task.FromResult(0);
    }
}

namespace Abp.Events.Bus.Handlers
{
    public interface IEventHandler { }

    public interface IEventHandler<in TEventData> : IEventHandler
    {
        void HandleEvent(TEventData eventData);
    }
}

namespace Abp.Events.Bus.Exceptions
{
    public class ExceptionData : EventData
    {
        public ExceptionData(Exception exception) { Exception = exception; }

        public Exception Exception { get; private set; }
    }
}
