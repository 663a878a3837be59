using System;
using System.ComponentModel;
using System.Reflection;
using UiPath.Studio.Plugin.Workflow.Extensions;

namespace UiPath.Studio.Plugin.Workflow.Services
{
    /// <summary>
    /// What the activity loader and the browsable filter read of an activity type or assembly.
    /// </summary>
    internal static class ActivityTypeExtensions
    {
        private const string ActivityInfoAttributeFullName = "UiPath.Shared.Activities.ActivityInfoAttribute";

        /// <summary>
        /// True for an activity that its package marks as a card (IsCard of its ActivityInfoAttribute).
        /// Each activity package holds its own copy of the attribute, so it is matched by name.
        /// </summary>
        public static bool IsActivityCard(this Type type)
        {
            var activityInfo = type.TryGetAttributeByFullName(ActivityInfoAttributeFullName);
            return activityInfo?.GetType().GetProperty("IsCard")?.GetValue(activityInfo) is true;
        }

        /// <summary>
        /// False only for an assembly marked [assembly: Browsable(false)].
        /// </summary>
        public static bool IsBrowsable(this Assembly assembly)
        {
            return assembly?.GetCustomAttribute<BrowsableAttribute>()?.Browsable != false;
        }
    }
}
