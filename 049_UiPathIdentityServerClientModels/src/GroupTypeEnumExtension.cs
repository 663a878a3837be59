/*
 * Converts GroupType values to and from their camelCase JSON strings. The nullable overload
 * unwraps its value and calls the non-nullable one. In both directions, an unmatched input returns
 * null rather than throwing.
 */
using Newtonsoft.Json;

namespace UiPath.IdentityServer.Client.Models
{
    internal static class GroupTypeEnumExtension
    {
        internal static string ToSerializedValue(this GroupType? value)
        {
            return value.HasValue ? ToSerializedValue(value.Value) : null;
        }

        internal static string ToSerializedValue(this GroupType value)
        {
            switch(value)
            {
                case GroupType.BuiltIn:
                    return "builtIn";
                case GroupType.Custom:
                    return "custom";
            }
            // Reached only by a value outside the two cases, such as an undefined cast integer.
            return null;
        }

        internal static GroupType? ParseGroupType(this string value)
        {
            switch(value)
            {
                case "builtIn":
                    return GroupType.BuiltIn;
                case "custom":
                    return GroupType.Custom;
            }
            // Matching is exact and case-sensitive, so "BuiltIn" or "Custom" returns null.
            return null;
        }
    }
}
