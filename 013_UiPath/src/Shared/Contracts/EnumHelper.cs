/*
 * Reflection helpers that turn an enum type into a list of names and map enum names to the text of
 * their DisplayName attributes, falling back to the plain name.
 */
using System;
using System.Linq;
using System.Reflection;

namespace UiPath.Shared.Contracts
{
    internal static class EnumHelper
    {
        public static string[] GetValues<T>(Func<T, bool> filter)
            where T : struct
        {
            // The struct constraint still admits non-enum structs such as int, so this runtime
            // check rejects them with an ArgumentException.
            if (!typeof(T).IsEnum)
            {
                throw new ArgumentException(nameof(T));
            }

            if (filter != null)
            {
                // Names come back in the order Enum.GetValues returns them, and only for the
                // values the filter accepts.
                return Enum.GetValues(typeof(T))
                    .Cast<T>()
                    .Where(filter)
                    .Select(v => Enum.GetName(typeof(T), v))
                    .ToArray();
            }

            return Enum.GetNames(typeof(T));
        }

        public static string GetEnumDisplayName<T>(string input)
            where T : struct
        {
            // Input that does not parse as a name or number of T is returned unchanged.
            if (Enum.TryParse(input, out T valueEnum))
            {
                return GetEnumDisplayName(valueEnum as Enum);
            }

            return input;
        }

        public static string GetEnumDisplayName(Enum value)
        {
            var enumType = value.GetType();
            var enumName = Enum.GetName(enumType, value);
            FieldInfo fieldInfo = enumName != null ? enumType.GetField(enumName) : null;
            if (enumName != null && fieldInfo != null)
            {
                var attr = Attribute.GetCustomAttribute(fieldInfo,
                    typeof(System.ComponentModel.DisplayNameAttribute)) as System.ComponentModel.DisplayNameAttribute;
                if (attr != null)
                {
                    return attr.DisplayName;
                }
            }

            return value.ToString();
        }
    }
}
