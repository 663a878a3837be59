/*
 * Converts contract settings and sections into the Studio settings API objects. Enum settings
 * become selectors of enum names, and any other type becomes a generic single-value editor built
 * by reflection.
 */
using System;
using UiPath.Studio.Activities.Api.Settings;

namespace UiPath.Shared.Contracts
{
    internal static class SettingExtensions
    {
        public static SettingDescriptionBase ToEditor(this ISetting setting)
        {
            // The setting must be a generic type such as Setting<T>; T is taken from its first
            // type argument, so Setting<int> gives int.
            var settingType = setting.GetType().GenericTypeArguments[0];

            if (settingType.IsEnum)
            {
                return new SingleValueSelectorDescription
                {
                    Key = setting.Key,
                    Label = setting.Label,
                    DefaultValue = Enum.GetName(settingType, setting.DefaultValue),
                    Values = Enum.GetNames(settingType),
                    GetDisplayValue = s => s
                };
            }

            var type = typeof(SingleValueEditorDescription<>).MakeGenericType(settingType);

            var sd = Activator.CreateInstance(type) as SettingDescriptionBase;
            // The null-conditional calls skip any property that the closed editor type lacks.
            type.GetProperty("Key")?.SetValue(sd, setting.Key);
            type.GetProperty("Label")?.SetValue(sd, setting.Label);
            type.GetProperty("DefaultValue")?.SetValue(sd, setting.DefaultValue);

            return sd;
        }

        public static SettingsSection ToSettingsSection(this IProjectSettingsSection section)
        {
            return new SettingsSection
            {
                Key = section.Key,
                Title = section.Title,
                Description = section.Description,
                IsExpanded = section.IsExpanded
            };
        }
    }
}
