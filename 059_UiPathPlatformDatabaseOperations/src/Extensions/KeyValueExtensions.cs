/*
 * Adds null-aware reads for KeyValue: HasValue tests for a stored value, and As<T> returns the
 * value as T after checking that T matches the stored type, ignoring Nullable wrapping.
 */
using System;

namespace UiPath.Platform.DatabaseOperations.Core.Extensions
{
    public static class KeyValueExtensions
    {
        public static bool HasValue(this KeyValue key)
        {
            return key?.Value != null;
        }

        public static T As<T>(this KeyValue key)
        {
            var typeAllowsNull = typeof(T).AllowNullValue();

            if (key?.Value == null)
            {
                if (!typeAllowsNull)
                    throw new InvalidOperationException("KeyValue is undefined");

                return default(T);
            }

            // int and int? match each other, but reading a KeyValue that holds a long as int?
            // throws.
            if (typeof(T).GetUnderlyingType() != key.Type.GetUnderlyingType())
                throw new InvalidCastException("Invalid cast from " + key.Type.Name + " to " + typeof(T).Name);

            return (T)key.Value;
        }
    }
}
