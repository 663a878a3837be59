/*
 * Turns a SpecialKey into its keystroke text, using the member's Description attribute found by
 * reflection.
 */
using System;
using System.ComponentModel;

namespace UiPath.Shared.Models
{
    public static class SpecialKeyExtensions
    {
        public static string ToKeyPress(this SpecialKey key)
        {
            // For example, SpecialKey.Tab gives "[k(" + "Tab" + ")]", which is lowercased to
            // "[k(tab)]".
            return (SpecialKeyHelper.Prefix + key.GetDescription() + SpecialKeyHelper.Suffix).ToLowerInvariant();
        }

        public static string GetDescription(this Enum value)
        {
            var type = value.GetType();
            var name = Enum.GetName(type, value);
            var field = name != null ? type.GetField(name) : null;

            if (name != null && field != null)
            {
                var attribute = Attribute.GetCustomAttribute(field,
                                    typeof(DescriptionAttribute))
                                as DescriptionAttribute;

                if (attribute != null)
                {
                    return attribute.Description;
                }
            }

            // Null when the value has no named member, such as a number cast to the enum, or when
            // the member has no Description. ToKeyPress then yields "[k()]".
            return null;
        }
    }
}
