/*
 * Reads a KeyValue back as a typed value, treating a null key and a null Value alike, and
 * substitutes a typed empty key for a null reference.
 */
using System;
using UiPath.Scheduler.Core.Extensions;

namespace UiPath.Scheduler.Core
{
    public static class KeyValueExtensions
    {
        public static bool HasValue(this KeyValue key)
        {
            return key?.Value != null;
        }

        /// <summary>
        /// A missing value gives default when T allows null and throws otherwise; a present value
        /// must match T after GetUnderlyingType, so As&lt;long&gt; on an int key throws
        /// InvalidCastException instead of widening.
        /// </summary>
        public static T As<T>(this KeyValue key)
        {
            var typeNullable = typeof(T).AllowNullValue();
            if (key?.Value == null)
            {
                if (!typeNullable)
                {
                    throw new InvalidOperationException("KeyValue is undefined");
                }
                return default;
            }

            if (typeof(T).GetUnderlyingType() != key.Type.GetUnderlyingType())
            {
                throw new InvalidCastException($"Invalid cast from {key.Type.Name} to {typeof(T).Name}");
            }

            return (T)key.Value;
        }

        /// <summary>
        /// A null keyValue becomes a key with a null Value and the given type, which still throws
        /// if that type is unsupported.
        /// </summary>
        public static KeyValue AsNotNull(this KeyValue keyValue, Type underlyingType)
        {
            return keyValue ?? new KeyValue(default, underlyingType);
        }
    }
}
