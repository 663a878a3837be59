/*
 * Attributes whose constructor text is a resource key looked up in UiPath_Excel.ResourceManager.
 * If the key has no resource, each one falls back to its base behaviour, which uses the text as
 * given.
 */
using System;
using System.ComponentModel;
using UiPath.Excel.Properties;

namespace UiPath.Excel.Localization
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class LocalizedCategoryAttribute : CategoryAttribute
    {
        public LocalizedCategoryAttribute(string category) : base(category) { }

        /// <summary>
        /// CategoryAttribute calls this to translate the category text; a null lookup defers to the
        /// base translation.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            return UiPath_Excel.ResourceManager.GetString(value) ?? base.GetLocalizedString(value);
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute(string displayName) : base(displayName) { }

        /// <summary>
        /// The lookup runs on every read of the property, not once at construction.
        /// </summary>
        public override string DisplayName => UiPath_Excel.ResourceManager.GetString(DisplayNameValue) ?? base.DisplayName;
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field)]
    public sealed class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string displayName) : base(displayName) { }

        public override string Description => UiPath_Excel.ResourceManager.GetString(DescriptionValue) ?? base.Description;
    }
}
