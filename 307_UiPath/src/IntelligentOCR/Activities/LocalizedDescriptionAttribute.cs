/*
 * Description attribute that treats its argument as a resource key and returns the localized text,
 * or the key itself when no resource exists.
 */
using System;

namespace UiPath.IntelligentOCR.Activities
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property)]
    public class LocalizedDescriptionAttribute : System.ComponentModel.DescriptionAttribute
    {
        public LocalizedDescriptionAttribute(string displayName)
            : base(displayName)
        { }

        public override string Description
        {
            get { return Properties.UiPath_IntelligentOCR_Activities.ResourceManager.GetString(DescriptionValue) ?? base.Description; }
        }
    }
}
