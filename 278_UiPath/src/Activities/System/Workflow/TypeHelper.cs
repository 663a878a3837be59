using System;
using System.Linq;

namespace UiPath.Activities.System.Workflow
{
    internal static class TypeHelper
    {
        /// <summary>Whether the type is, implements or derives from a closed form of the open generic type.</summary>
        public static bool IsAssignableToGenericType(Type genericType, Type type)
        {
            if (type == null)
                return false;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == genericType)
                return true;
            if (type.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == genericType))
                return true;
            return IsAssignableToGenericType(genericType, type.BaseType);
        }

        /// <summary>The element type of a collection type (an array's element, else its first collection interface's argument).</summary>
        public static Type GetInnerType(Type collectionType)
        {
            if (collectionType.IsArray)
                return collectionType.GetElementType();
            if (collectionType.IsGenericType && collectionType.GetGenericTypeDefinition() == typeof(global::System.Collections.Generic.ICollection<>))
                return collectionType.GetGenericArguments()[0];
            var collection = collectionType.GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(global::System.Collections.Generic.ICollection<>));
            return collection?.GetGenericArguments()[0] ?? collectionType.GetGenericArguments().FirstOrDefault() ?? typeof(object);
        }
    }
}
