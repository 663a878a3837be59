using System;
using System.Linq;
using NuGet.Configuration;

namespace UiPath.NuGet
{
    public static class SettingsExtensions
    {
        /// <summary>
        /// Whether the section has an item with this key; a missing section has none.
        /// </summary>
        public static bool HasKey(this SettingSection section, string key)
        {
            return section?.Items.OfType<AddItem>().Any(item => string.Equals(item.Key, key, StringComparison.OrdinalIgnoreCase)) == true;
        }

        /// <summary>
        /// Removes every item of the section from the settings that can be written.
        /// </summary>
        public static void RemoveSection(this ISettings settings, string sectionName)
        {
            var section = settings.GetSection(sectionName);
            if (section is null)
            {
                return;
            }

            foreach (var item in section.Items.ToList())
            {
                settings.Remove(sectionName, item);
            }
        }
    }
}
