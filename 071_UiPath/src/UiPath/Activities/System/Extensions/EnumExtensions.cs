using System;
using System.ComponentModel;
using System.Reflection;

namespace UiPath.Activities.System.Extensions
{
    internal static class EnumExtensions
    {
        /// <summary>The member's display name (a localized one reads the texts), else the member's name.</summary>
        public static string GetLocalizedDisplayName(this Enum value)
        {
            var name = value.ToString();
            var field = value.GetType().GetField(name);
            return field?.GetCustomAttribute<DisplayNameAttribute>()?.DisplayName ?? name;
        }
    }
}
