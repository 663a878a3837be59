/*
 * Wraps an identifier of type int, long, Guid or string, or their nullable forms, together with
 * its type, so a null key still records the type it would have. Implicit conversions turn plain
 * values into KeyValue and back into nullable forms through KeyValueExtensions.As. Equality
 * compares the underlying type and the value, while the hash uses only the value.
 */
using System;
using System.Linq;
using UiPath.Platform.DatabaseOperations.Core.Extensions;

namespace UiPath.Platform.DatabaseOperations.Core
{
    /// <summary>
    /// Represents a key value with nullable and underlying types
    /// </summary>
    public class KeyValue : IEquatable<KeyValue>
    {
        private static readonly Type[] _supportedKeyTypes = new Type[] { typeof(int), typeof(long), typeof(Guid), typeof(string) };

        public KeyValue(object value, Type valueType = null)
        {
            // The runtime type of a non-null value takes precedence over valueType. A null value
            // needs valueType, otherwise construction throws NotSupportedException.
            Type = value?.GetType() ?? valueType;
            if (Type == null || !_supportedKeyTypes.Contains(Type.GetUnderlyingType()))
                throw new NotSupportedException("Specified type is not supported");

            Value = value;
        }

        public object Value { get; }
        public Type Type { get; }

        public bool Equals(KeyValue other)
        {
            return other != null
                   && Type.GetUnderlyingType() == other.Type.GetUnderlyingType()
                   && Equals(Value, other.Value);
        }

        public override bool Equals(object obj) => Equals(obj as KeyValue);
        public override int GetHashCode() => Value?.GetHashCode() ?? 0;
        public override string ToString() => Value?.ToString();

        public static implicit operator KeyValue(int value) => new(value);
        public static implicit operator KeyValue(long value) => new(value);
        public static implicit operator KeyValue(Guid value) => new(value);
        /// <summary>
        /// Passing typeof(string) lets a null string still produce a valid KeyValue.
        /// </summary>
        public static implicit operator KeyValue(string value) => new(value, typeof(string));

        public static implicit operator int?(KeyValue key) => key.As<int?>();
        public static implicit operator long?(KeyValue key) => key.As<long?>();
        public static implicit operator Guid?(KeyValue key) => key.As<Guid?>();
        public static implicit operator string(KeyValue key) => key.As<string>();

        /// <summary>
        /// Reuses cachedValue when its Value equals value, and otherwise stores a new KeyValue
        /// typed as T into it. The check compares values only, not types.
        /// </summary>
        public static KeyValue Get<T>(T value, ref KeyValue cachedValue)
        {
            if (cachedValue == null || !Equals(cachedValue.Value, value))
                return cachedValue = new KeyValue(value, typeof(T));

            return cachedValue;
        }
    }
}
