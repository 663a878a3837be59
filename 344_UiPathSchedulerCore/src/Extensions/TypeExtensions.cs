/*
 * Reflection helpers over System.Type. They build a "FullName, AssemblyName" string, read a
 * component name from a custom attribute, detect and unwrap Nullable<T>, and search base classes
 * or implemented interfaces for a match.
 */
using UiPath.Scheduler.Core.BackgroundTasks;
using System;
using System.Linq;

namespace UiPath.Scheduler.Core.Extensions
{
    public static class TypeExtensions
    {
        public static string GetFullName(this Type type)
        {
            // Gives a form like "My.Ns.Foo, MyLib", without version, culture or key.
            return type.FullName + ", " + type.Assembly.GetName().Name;
        }

        public static string GetComponentNameFromAttribute<TAttribute>(
            this Type type,
            Func<TAttribute, string> getter)
        {
            // Inherited attributes count too; if several are found, only the first one returned is
            // passed to the getter, and with none the type's own name is used.
            var attributes = type.GetCustomAttributes(typeof(TAttribute), true);
            if (attributes.Length == 0)
            {
                return type.GetFullName();
            }

            return getter((TAttribute)attributes[0]);
        }

        public static bool IsNullable(this Type type, out Type underlyingType)
        {
            underlyingType = null;

            // Only a closed Nullable<T> such as int? qualifies. Null, non-generic types and the
            // open Nullable<> return false with underlyingType left null.
            if (type == null
                || !type.IsGenericType
                || type.IsGenericTypeDefinition
                || type.GetGenericTypeDefinition() != typeof(Nullable<>))
            {
                return false;
            }


            underlyingType = type.GenericTypeArguments[0];
            return true;
        }

        public static Type GetUnderlyingType(this Type type, bool unwrapEnums = false)
        {
            if (type == null)
            {
                return null;
            }

            // Nullable is stripped first, so int? gives int. With unwrapEnums, a nullable enum
            // declared over byte gives byte.
            type = Nullable.GetUnderlyingType(type) ?? type;
            return unwrapEnums && type.IsEnum
                ? Enum.GetUnderlyingType(type)
                : type;
        }

        public static bool AllowNullValue(this Type type)
        {
            // Every reference type accepts null; among value types only Nullable<T> does.
            if (type.IsValueType)
            {
                return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>);
            }

            return true;
        }

        public static Type GetTypeMatchInClassHierarchy(this Type type, Func<Type, bool> matchCondition)
        {
            var currentType = type;

            // The walk stops before object, so object is never tested or returned; null means no
            // class in the chain matched.
            while (currentType is not null && currentType != typeof(object))
            {
                if (matchCondition(currentType))
                {
                    return currentType;
                }
                else
                {
                    currentType = currentType.BaseType;
                }
            }

            return null;
        }

        public static Type[] GetMatchingGenericInterfaces(this Type type, Type genericInterface)
        {
            // Matches closed forms of the open interface, e.g. IEnumerable<> finds
            // IEnumerable<int> on List<int>.
            return type.GetInterfaces().Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == genericInterface).ToArray();
        }
    }
}
