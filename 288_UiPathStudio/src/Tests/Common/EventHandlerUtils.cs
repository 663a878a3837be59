using System;
using System.Linq;
using System.Reflection;
using Moq;
using Shouldly;

namespace UiPath.Studio.Tests.Common
{
    public static class EventHandlerUtils
    {
        /// <summary>
        /// Reads an event's backing delegate field by reflection. This works only for field-like
        /// events whose private field has the event name. Pass the declaring type when the event is
        /// declared on a base class.
        /// </summary>
        public static Delegate[] GetInvocationList<T>(object instance, string eventName, Type type = null)
        {
            type ??= instance.GetType();
            var events = type.GetField(eventName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(instance) as EventHandler<T>;
            // An event with no subscribers has a null field, which gives an empty array.
            return events?.GetInvocationList() ?? Array.Empty<Delegate>();
        }

        public static Delegate[] GetInvocationList(object instance, string eventName, Type type = null)
        {
            type ??= instance.GetType();
            var events = type.GetField(eventName, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(instance) as EventHandler;
            return events?.GetInvocationList() ?? Array.Empty<Delegate>();
        }

        /// <summary>
        /// Checks that exactly the specified events are subscribed to on the mock.
        /// </summary>
        /// <param name="mock">The mock which is required to have the event setup.</param>
        /// <param name="eventNames">A collection of names of the events to be checked for setup. Should match the names of the events from code.
        /// For instance <code>BrandingChanged</code></param>
        public static void AssertEventAdd(Mock mock, params string[] eventNames)
        {
            // Both lists are sorted so that call order does not matter. Any other invocation on
            // the mock, or a duplicate subscription, fails the check.
            var expectedEventAdd = eventNames
                .OrderBy(s => s)
                .Select(s => $"add_{s}")
                .ToArray();

            mock.Invocations.Select(s => s.Method.Name)
                .OrderBy(s => s)
                .ToArray()
                .ShouldBe(expectedEventAdd);
        }

        /// <summary>
        /// Checks that exactly the specified events are unsubscribed from on the mock.
        /// </summary>
        /// <param name="mock">The mock which is required to have the event setup.</param>
        /// <param name="eventNames">A collection of names of the events to be checked for setup. Should match the names of the events from code.
        /// For instance <code>BrandingChanged</code></param>
        public static void AssertEventRemove(Mock mock, params string[] eventNames)
        {
            var expectedEventRemove = eventNames
                .OrderBy(s => s)
                .Select(s => $"remove_{s}")
                .ToArray();

            // Any invocation that is not a remove of the listed events fails the check.
            mock.Invocations.Select(s => s.Method.Name)
                .OrderBy(s => s)
                .ToArray()
                .ShouldBe(expectedEventRemove);
        }

        /// <summary>
        /// Checks that the specified events are unsubscribed from on the mock. In contrast to <see cref="AssertEventRemove(Mock, string[])"/>,
        /// other invocations on the mock are allowed.
        /// </summary>
        /// <param name="mock">The mock which is required to have the event setup.</param>
        /// <param name="eventNames">A collection of names of the events to be checked for setup. Should match the names of the events from code.
        /// For instance <code>BrandingChanged</code></param>
        public static void AssertEventRemoveNonexclusive(Mock mock, params string[] eventNames)
        {
            // This is a subset check, so duplicates and other calls are ignored.
            var expectedEventRemove = eventNames.Select(s => $"remove_{s}").ToArray();
            var usedInvocations = mock.Invocations.Select(s => s.Method.Name).ToArray();

            expectedEventRemove.ShouldBeSubsetOf(usedInvocations);
        }
    }
}
