/*
 * Provides category text for property grids. A single string is looked up as a resource name and
 * falls back to the base category behaviour. Several strings become a dotted path under the mobile
 * automation category, and each path part is looked up in the resources.
 */
using System;
using System.ComponentModel;
using System.Linq;
using UiPath.MobileAutomation.Properties;

namespace UiPath.MobileAutomation.Activities.Attributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class LocalizedCategoryAttribute : CategoryAttribute
    {
        private readonly string[] _path;

        public LocalizedCategoryAttribute(string category) : base(category)
        {
        }

        /// <summary>
        /// With exactly one string argument, overload resolution picks the string constructor, so
        /// _path stays null and the single-name lookup is used.
        /// </summary>
        public LocalizedCategoryAttribute(params string[] path) : base(path[0])
        {
            _path = path;
        }

        protected override string GetLocalizedString(string value)
        {
            if (_path is not null)
            {
                // For path ("A", "B"), the result is the mobile category text, then the resource
                // text for A, then for B, joined by dots.
                return UiPath_MobileAutomation.CategoryMobileAutomation + '.' + _path.Select(p => UiPath_MobileAutomation.ResourceManager.GetString(p)).Aggregate((p1, p2) => p1 + '.' + p2);
            }

            return UiPath_MobileAutomation.ResourceManager.GetString(value) ?? base.GetLocalizedString(value);
        }
    }
}
