using System;

namespace UiPath.Shared.Contracts
{
    /// <summary>
    /// Marks an argument whose value, when the workflow leaves it empty, comes from the project setting
    /// <see cref="Key"/> of section <see cref="Section"/>, else from <see cref="DefaultValue"/>.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    internal sealed class ArgumentSettingAttribute : Attribute
    {
        public ArgumentSettingAttribute(string section, string key, object defaultValue = null)
        {
            Section = section;
            Key = key;
            DefaultValue = defaultValue;
        }

        public string Section { get; }

        public string Key { get; }

        public object DefaultValue { get; }

        /// <summary>
        /// The key that the project keeps the setting under: the section and the setting's key, joined by a dot.
        /// </summary>
        public static string GetSettingsKey(string section, string key) => section + "." + key;
    }
}
