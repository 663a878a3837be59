/*
 * Gives an enum value's display text, taken from its LocalizedDescriptionAttribute when one is
 * present and falling back to the value's name.
 */
using System;
using System.Linq;
using System.Reflection;
using UiPath.Shared;

namespace UiPath.Studio.Plugin.Workflow.Utilities
{
    public static class EnumExtensions
    {
        public static string LocalizedDescriptionAttribute(this Enum enumObj)
        {
            var fieldInfo = enumObj.GetType().GetField(enumObj.ToString());

            var attrib = fieldInfo.GetCustomAttributes(false);

            // A member with no attributes at all, or with attributes but no
            // LocalizedDescriptionAttribute, returns the plain enum name.
            if (!attrib.Any())
            {
                return enumObj.ToString();
            }

            return attrib.OfType<LocalizedDescriptionAttribute>().FirstOrDefault()?.Description ?? enumObj.ToString();
        }
    }
}
