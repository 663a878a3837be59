using System;

namespace UiPath.Shared.Models
{
    public static class SpecialKeyExtensions
    {
        /// <summary>Returns the string representation for sending the special key to any activity</summary>
        public static string ToKeyPress(this SpecialKey key)
        {
            // Example: a key whose description is "Enter" becomes "[k(enter)]"; the whole string
            // is lowercased.
            return $"{SpecialKeyHelper.Prefix}{key.GetDescription()}{SpecialKeyHelper.Suffix}".ToLowerInvariant();
        }

        /// <summary>Returns the description of an enum type</summary>
        public static string GetDescription(this Enum value)
        {
            var type = value.GetType();
            var name = Enum.GetName(type, value);
            var field = name != null ? type.GetField(name) : null;
            if (name != null && field != null && Attribute.GetCustomAttribute(field, typeof(System.ComponentModel.DescriptionAttribute)) is System.ComponentModel.DescriptionAttribute attribute)
            {
                return attribute.Description;
            }

            return null;
        }
    }
}
