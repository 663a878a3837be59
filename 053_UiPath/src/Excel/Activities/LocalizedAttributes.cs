/*
 * These three designer attributes take a resource key instead of literal text for a category,
 * display name or description. Each one looks the key up in the package's ResourceManager, which
 * uses the current UI culture. When GetString finds no entry, each falls back to the base
 * attribute, which shows the key as given.
 */
using System;
using System.ComponentModel;

namespace UiPath.Excel.Activities
{
    [AttributeUsage(AttributeTargets.Property)]
    public class LocalizedCategoryAttribute : CategoryAttribute
    {
        public LocalizedCategoryAttribute(string category)
            : base(category)
        {
        }

        /// <summary>
        /// CategoryAttribute calls this when it first resolves its category. A missing key returns
        /// null from GetString and falls through to the base lookup.
        /// </summary>
        protected override string? GetLocalizedString(string value)
        {
            var localizedResource = Excel.Activities.Properties.UiPath_Excel_Activities.ResourceManager.GetString(value);

            return localizedResource ?? base.GetLocalizedString(value);
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute(string displayName)
            : base(displayName)
        {
        }

        /// <summary>
        /// This is looked up again on every read of DisplayName. It is not cached.
        /// </summary>
        public override string DisplayName
        {
            get
            {
                string? localizedResource = Excel.Activities.Properties.UiPath_Excel_Activities.ResourceManager.GetString(DisplayNameValue);
                return localizedResource ?? base.DisplayName;
            }
        }
    }

    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string displayName)
            : base(displayName)
        {
        }

        /// <summary>
        /// This is looked up again on every read of Description. DescriptionValue holds the key
        /// that was passed to the constructor.
        /// </summary>
        public override string Description
        {
            get
            {
                var localizedResource = Excel.Activities.Properties.UiPath_Excel_Activities.ResourceManager.GetString(DescriptionValue!);
                return localizedResource ?? base.Description;
            }
        }
    }
}
