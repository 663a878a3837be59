using System;
using System.ComponentModel;
using System.Linq;

namespace UiPath.Shared.Extensions
{
    /// <summary>
    /// Display names of enumeration values.
    /// </summary>
    internal static class EnumExtensions
    {
        /// <summary>
        /// The display name that the value's display-name attribute gives, else the value's name.
        /// </summary>
        public static string GetDisplayName(this Enum value)
        {
            var name = value.ToString();
            var field = value.GetType().GetField(name);
            var attribute = field?.GetCustomAttributes(typeof(DisplayNameAttribute), false).OfType<DisplayNameAttribute>().FirstOrDefault();
            return string.IsNullOrEmpty(attribute?.DisplayName) ? name : attribute.DisplayName;
        }

        /// <summary>
        /// The value's attribute of the type, when it has one.
        /// </summary>
        public static bool TryGetAttribute<TAttribute>(this Enum value, out TAttribute attribute)
            where TAttribute : Attribute
        {
            attribute = value.GetType().GetField(value.ToString())?.GetCustomAttributes(typeof(TAttribute), false).OfType<TAttribute>().FirstOrDefault();
            return attribute != null;
        }

        /// <summary>
        /// The text of the value's description attribute; null when it has none.
        /// </summary>
        public static string GetDescription(this Enum value) =>
            value.TryGetAttribute<DescriptionAttribute>(out var description) ? description.Description : null;
    }
}
