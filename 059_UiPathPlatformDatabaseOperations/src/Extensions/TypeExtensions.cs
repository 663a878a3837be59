/*
 * Provides reflection helpers, as extension methods on Type with no shared state, for naming
 * types, unwrapping Nullable<T> and walking class hierarchies.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace UiPath.Platform.DatabaseOperations.Core.Extensions
{
    public static class TypeExtensions
    {
        /// <summary>
        /// Yields the form "Namespace.TypeName, AssemblyName", without version or culture.
        /// </summary>
        public static string GetFullName(this Type type) =>
            $"{type.FullName}, {type.Assembly.GetName().Name}";

        /// <summary>
        /// Uses only the first matching attribute, inherited ones included. With no such attribute
        /// it falls back to GetFullName.
        /// </summary>
        public static string GetComponentNameFromAttribute<TAttribute>(this Type type, Func<TAttribute, string> getter)
        {
            var attributes = type.GetCustomAttributes(typeof(TAttribute), inherit: true);
            if (attributes.Length == 0)
            {
                return type.GetFullName();
            }

            return getter((TAttribute)attributes[0]);
        }

        public static bool IsNullable(this Type type, [NotNullWhen(true)] out Type? underlyingType)
        {
            underlyingType = null;

            if (type is null || !type.IsGenericType || type.GetGenericTypeDefinition() != typeof(Nullable<>))
                return false;

            underlyingType = type.GenericTypeArguments[0];

            return true;
        }

        /// <summary>
        /// Unwraps only Nullable&lt;T&gt;: enums and all other types come back unchanged, and null
        /// stays null.
        /// </summary>
        public static Type GetUnderlyingType(this Type type)
        {
            return type.IsNullable(out var underlyingType)
                       ? underlyingType
                       : type;
        }

        /// <summary>
        /// Returns false only for non-nullable value types. Reference types and Nullable&lt;T&gt;
        /// both return true.
        /// </summary>
        public static bool AllowNullValue(this Type type)
        {
            if (type.IsValueType && (!type.IsGenericType || type.GetGenericTypeDefinition() != typeof(Nullable<>)))
                return false;

            return true;
        }


        /// <summary>
        /// Find which class in a class hierarchy match a certain condition evaluator
        /// </summary>
        public static Type GetTypeMatchInClassHierarchy(this Type type, Func<Type, bool> matchCondition)
        {
            // Starts at the type itself and stops before object, so object is never tested.
            // Returns null if no class matches.
            var ptype = type;
            while (ptype != null && ptype != typeof(object))
            {
                if (matchCondition(ptype))
                    return ptype;

                ptype = ptype.BaseType;
            }

            return null;
        }
    }
}
