/*
 * Attributes that look up category, display name and description text in the resource manager.
 * Each uses its constructor string as the resource key. When the resource manager has no entry for
 * that key, it falls back to the base attribute's own behaviour.
 */
using System;
using System.ComponentModel;

using UiPath.Presentations.Activities.Properties;

namespace UiPath.Presentations.Activities
{
    [AttributeUsage(AttributeTargets.Property)]
    internal class LocalizedCategoryAttribute : CategoryAttribute
    {
        public LocalizedCategoryAttribute(string category):base(category)
        {
        }

        /// <summary>
        /// CategoryAttribute calls this to localise its value. GetString returns null for an
        /// unknown key, so the base lookup is used instead.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            return UiPath_Presentations_Activities.ResourceManager.GetString(value) ?? base.GetLocalizedString(value);
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    internal class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute(string displayName) : base(displayName)
        {
        }

        /// <summary>
        /// Resolved on every read, not cached. For example, key "File" with no resource entry
        /// yields the key text itself, because the base property returns DisplayNameValue.
        /// </summary>
        public override string DisplayName =>
            UiPath_Presentations_Activities.ResourceManager.GetString(DisplayNameValue) ?? base.DisplayName;
    }

    internal class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string displayName) : base(displayName)
        {
        }
        /// <summary>
        /// Same pattern as DisplayName: the constructor string is the resource key, and the raw
        /// string is returned when no resource matches.
        /// </summary>
        public override string Description => UiPath_Presentations_Activities.ResourceManager.GetString(DescriptionValue) ?? base.Description;
    }
}
