/*
 * Display-name attribute that treats its argument as a resource key and returns the localized
 * text, falling back to the raw key when the lookup gives null.
 */
using System;

namespace UiPath.IntelligentOCR.Activities
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class LocalizedDisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
    {
        public LocalizedDisplayNameAttribute(string displayName)
            : base(displayName)
        { }

        public override string DisplayName
        {
            get { return Properties.UiPath_IntelligentOCR_Activities.ResourceManager.GetString(DisplayNameValue) ?? base.DisplayName; }
        }
    }
}
