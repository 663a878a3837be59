/*
 * A Description attribute whose text comes from resources instead of a literal. The key is looked
 * up with an "Enum_" prefix in the current UI culture. A missing or empty entry yields the key in
 * double brackets; for example, key Office2016 gives "[[Office2016]]" when "Enum_Office2016" is
 * absent.
 */
using System;
using System.ComponentModel;
using System.Resources;

namespace UiPath.Integration.OfficeExtensions.Utils
{
    public class LocalizedDescriptionAttribute : DescriptionAttribute
    {
        private readonly string _resourceKey;
        private readonly ResourceManager _resource;
        public LocalizedDescriptionAttribute(string resourceKey, Type resourceType)
        {
            _resource = new ResourceManager(resourceType);
            _resourceKey = resourceKey;
        }

        public override string Description
        {
            get
            {
                string displayName = _resource.GetString("Enum_" + _resourceKey);

                return string.IsNullOrEmpty(displayName)
                    ? string.Format("[[{0}]]", _resourceKey)
                    : displayName;
            }
        }
    }
}
