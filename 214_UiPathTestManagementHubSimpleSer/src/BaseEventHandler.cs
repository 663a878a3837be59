/*
 * Registers a handler on an ISimpleServiceBus for every event type it handles. The constructor
 * reflects over the concrete subclass to find each closed IHandle<T> interface and keeps the T
 * arguments. StartSubscribing and StopSubscribing then close the bus's generic Subscribe or
 * Unsubscribe over each of those types and invoke it with this object.
 */
using System;
using System.Linq;
using System.Reflection;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.SimpleServiceBus
{
    public abstract class BaseEventHandler : ISubscriberRegistrar
    {
        /// <summary>
        /// Resolves the open generic Subscribe&lt;T&gt;(object) once per closed class, and
        /// MakeGenericMethod below closes it for each event type.
        /// </summary>
        private static readonly MethodInfo _subscribeMethodInfo = typeof(ISimpleServiceBus).GetMethod("Subscribe", [typeof(object)]);
        private static readonly MethodInfo _unsubscribeMethodInfo = typeof(ISimpleServiceBus).GetMethod("Unsubscribe", [typeof(object)]);

        private readonly ISimpleServiceBus _simpleServiceBus;
        private readonly Type[] _eventTypes;

        protected BaseEventHandler(ISimpleServiceBus simpleServiceBus)
        {
            _simpleServiceBus = simpleServiceBus;

            // GetType() yields the runtime subclass, so interfaces it declares are found even from
            // this base constructor; a class implementing IHandle<A> and IHandle<B> gets [A, B].
            _eventTypes = GetType().GetInterfaces()
           .Where(iType => iType.IsGenericType && iType.GetGenericTypeDefinition() == typeof(IHandle<>))
           .Select(iType => iType.GetGenericArguments()[0])
           .ToArray();
        }

        public void StartSubscribing()
        {
            foreach (var eventType in _eventTypes)
            {
                var subscribeMethod = _subscribeMethodInfo.MakeGenericMethod(eventType);

                subscribeMethod.Invoke(_simpleServiceBus, new object[] { this });
            }
        }

        public void StopSubscribing()
        {
            foreach (var eventType in _eventTypes)
            {
                var unsubscribeMethod = _unsubscribeMethodInfo.MakeGenericMethod(eventType);

                unsubscribeMethod.Invoke(_simpleServiceBus, new object[] { this });
            }
        }

        public System.Collections.Generic.IEnumerable<Type> GetEventTypes()
        {
            return _eventTypes;
        }
    }
}
