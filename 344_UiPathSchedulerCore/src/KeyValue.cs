/*
 * Wraps a key whose type is limited to int, long, Guid or string, checked after GetUnderlyingType,
 * and keeps the type beside the value so a null value still has one. Equality needs matching types
 * and equal values, while the hash uses only the value. Implicit conversions turn raw keys into
 * KeyValue instances and back, the outbound ones going through As<T> in KeyValueExtensions.
 */
using System;
using System.Linq;
using UiPath.Scheduler.Core.Extensions;

namespace UiPath.Scheduler.Core
{
    public class KeyValue : IEquatable<KeyValue>
    {
        private static readonly Type[] _supportedKeyTypes = {
            typeof(int),
            typeof(long),
            typeof(Guid),
            typeof(string)
        };

        /// <summary>
        /// Type comes from the value's runtime type, so valueType is used only when value is null:
        /// new KeyValue(5) gets int, new KeyValue(null, typeof(string)) gets string with a null
        /// Value, and a null value with no type throws.
        /// </summary>
        public KeyValue(object value, Type valueType = null)
        {
            Type = value?.GetType() ?? valueType;
            if (Type == null || !_supportedKeyTypes.Contains(Type.GetUnderlyingType()))
            {
                throw new NotSupportedException($"Specified key type {Type?.GetFullName()} is not supported");
            }

            Value = value;
        }

        public object Value { get; }
        public Type Type { get; }

        public bool Equals(KeyValue other)
        {
            return other != null &&
                   Type.GetUnderlyingType() == other.Type.GetUnderlyingType() &&
                   Equals(Value, other.Value);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as KeyValue);
        }

        public static bool operator ==(KeyValue left, KeyValue right)
        {
            if (left is null)
            {
                return right is null;
            }
            return left.Equals(right);
        }

        public static bool operator !=(KeyValue left, KeyValue right)
        {
            return !(left == right);
        }

        public override int GetHashCode()
        {
            return Value?.GetHashCode() ?? 0;
        }

        public override string ToString()
        {
            return Value?.ToString();
        }

        #region Conversions

        public static implicit operator KeyValue(int value) => new KeyValue(value);
        public static implicit operator KeyValue(long value) => new KeyValue(value);
        public static implicit operator KeyValue(Guid value) => new KeyValue(value);
        /// <summary>
        /// Only the string conversion passes a type, because a null string would otherwise leave no
        /// type and throw.
        /// </summary>
        public static implicit operator KeyValue(string value) => new KeyValue(value, typeof(string));

        public static implicit operator int?(KeyValue key) => key.As<int?>();
        public static implicit operator long?(KeyValue key) => key.As<long?>();
        public static implicit operator Guid?(KeyValue key) => key.As<Guid?>();
        public static implicit operator string(KeyValue key) => key.As<string>();

        #endregion

        #region Helpers
        /// <summary>
        /// Returns cachedValue when its Value equals value, otherwise builds a new key and stores
        /// it through the ref; with a cached 7, passing 7 returns the same instance and passing 8
        /// replaces it.
        /// </summary>
        public static KeyValue Get<T>(T value, ref KeyValue cachedValue)
        {
            return cachedValue is not null && Equals(cachedValue.Value, value) ? cachedValue : cachedValue = new KeyValue(value, typeof(T));
        }

        #endregion
    }
}
