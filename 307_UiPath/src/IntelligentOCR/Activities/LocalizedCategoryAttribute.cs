/*
 * Category attribute whose text is looked up as a resource key in the activities' resource file.
 */
using Properties = UiPath.IntelligentOCR.Activities.Properties;
using System;

namespace UiPath.IntelligentOCR.Activities
{
    [AttributeUsage(AttributeTargets.Property)]
    class LocalizedCategoryAttribute : System.ComponentModel.CategoryAttribute
    {
        public LocalizedCategoryAttribute(string category) : base(category)
        {
        }

        /// <summary>
        /// Returns the resource text when the key is found and falls back to the base attribute's
        /// handling of the value otherwise.
        /// </summary>
        protected override string GetLocalizedString(string value)
        {
            return Properties.UiPath_IntelligentOCR_Activities.ResourceManager.GetString(value) ?? base.GetLocalizedString(value);
        }
    }
}
