/*
 * Designer attributes that treat their constructor string as a key into the activity resource
 * table and show the matching localized text. When a key has no resource entry, each attribute
 * falls back to its base behaviour, so an untranslated key still shows something.
 */
namespace UiPath.Word.Activities
{
    using System;
    using System.ComponentModel;
    using UiPath.Word.Activities.Properties;

    [AttributeUsage(AttributeTargets.Property)]
    public class LocalizedCategoryAttribute : CategoryAttribute
    {
        public LocalizedCategoryAttribute(string category)
            : base(category)
        { }

        protected override string GetLocalizedString(string value)
        {
            // An unknown key yields null from the resource manager, so the base category handling
            // decides the text.
            return UiPath_Word_Activities.ResourceManager.GetString(value) ?? base.GetLocalizedString(value);
        }
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class LocalizedDisplayNameAttribute : DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute(string displayName)
            : base(displayName)
        { }

        public override string DisplayName
        {
            get
            {
                // DisplayNameValue is the key given to the constructor. With no resource match,
                // the base returns that key unchanged.
                return UiPath_Word_Activities.ResourceManager.GetString(DisplayNameValue) ?? base.DisplayName;
            }
        }
    }

    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string displayName)
            : base(displayName)
        { }

        public override string Description
        {
            get
            {
                return UiPath_Word_Activities.ResourceManager.GetString(DescriptionValue) ?? base.Description;
            }
        }
    }
}
