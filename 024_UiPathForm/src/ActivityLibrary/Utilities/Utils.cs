using System;
using System.Collections.Generic;
using System.Linq;

namespace UiPath.Form.ActivityLibrary.Utilities
{
    /// <summary>
    /// Which argument types can feed a dropdown or select-boxes list: a list of strings (an array
    /// or any IEnumerable of string); a child dropdown takes a dictionary from the parent's value
    /// to such a list.
    /// </summary>
    public static class Utils
    {
        public static bool IsAllowedDropdownType(Type type)
        {
            return type != null && type != typeof(string) && typeof(IEnumerable<string>).IsAssignableFrom(type);
        }

        public static bool IsAllowedChildDropdownType(Type type)
        {
            var dictionary = type == null ? null : new[] { type }.Concat(type.GetInterfaces())
                .FirstOrDefault(t => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IDictionary<,>));
            return dictionary != null
                && dictionary.GetGenericArguments()[0] == typeof(string)
                && IsAllowedDropdownType(dictionary.GetGenericArguments()[1]);
        }

        /// <summary>A list argument of these types only feeds a dropdown and gets no grid of its own.</summary>
        public static bool IsAllowedTypeForRuntimeSchemaGeneration(Type type)
        {
            return IsAllowedDropdownType(type) || IsAllowedChildDropdownType(type);
        }
    }
}
