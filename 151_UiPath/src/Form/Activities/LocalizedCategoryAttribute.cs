/*
 * Property attribute whose category name is looked up as a key in the form-activities resource
 * table, with CategoryAttribute's own lookup as fallback.
 */
using System;
using System.ComponentModel;
using UiPath.Form.Activities.Properties;

namespace UiPath.Form.Activities
{

    [AttributeUsage(AttributeTargets.Property)]
    public class LocalizedCategoryAttribute : CategoryAttribute
    {
        public LocalizedCategoryAttribute(string category) : base(category)
        {
        }

        /// <summary>
        /// A key with no resource entry returns null, so the base class lookup decides the category
        /// text.
        /// </summary>
        protected override string GetLocalizedString(string value) => UiPath_Form_Activities.ResourceManager.GetString(value) ?? base.GetLocalizedString(value);
    }

}
