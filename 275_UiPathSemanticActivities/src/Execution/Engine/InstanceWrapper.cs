/*
 * Holds either a ready instance or only a type. On the first GetValue call it resolves the
 * instance through the service resolver and caches it in RawValue.
 */
using System;

namespace UiPath.Semantic.Activities.Execution.Engine
{
    using UiPath.UIAutomationNext.Contracts;

    internal class InstanceWrapper<T> where T : class
    {
        public InstanceWrapper(Type valueType)
        {
            ValueType = valueType;
        }

        public InstanceWrapper(T value)
        {
            RawValue = value ?? throw new ArgumentNullException(nameof(value));
            ValueType = value.GetType();
        }

        public T RawValue { get; private set; }

        public Type ValueType { get; }

        public T GetValue(IServiceResolver resolver)
        {
            var value = RawValue;
            if (value == null)
            {
                // A null result, or an object that is not a T, leaves RawValue null, so the next
                // call resolves again.
                RawValue = value = resolver.Get(ValueType) as T;
            }

            return value;
        }
    }
}
