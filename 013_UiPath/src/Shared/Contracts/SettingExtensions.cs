/*
 * Converts internal settings and sections into the editor descriptions of the Studio settings API.
 * Enum settings become single-value or multi-value selectors, and every other setting becomes a
 * generic single-value editor built by reflection. Each result then gets its design-time flag
 * copied, but only when the available properties include IsDesignTime.
 */
using System;
using UiPath.Studio.Activities.Api.Settings;
using UiPath.Shared.Activities;

namespace UiPath.Shared.Contracts
{
    internal static class SettingExtensions
    {
        public static SettingDescriptionBase ToEditor(this ISetting setting, SettingAvailableProperties availableProps)
        {
            // The setting's runtime type must be generic, as Setting<T> and its subclasses are,
            // because its first type argument decides the editor; a non-generic ISetting has no
            // argument at index 0 and throws.
            var settingType = setting.GetType().GenericTypeArguments[0];
            SettingDescriptionBase editorDescription = null;
            if (settingType.IsEnum)
            {
                if (setting is Contracts.IEnumSetting enumSetting)
                {
                    editorDescription = new SingleValueSelectorDescription
                    {
                        Key = enumSetting.Key,
                        Label = enumSetting.Label,
                        Description = enumSetting.Description,
                        DefaultValue = Enum.GetName(settingType, enumSetting.DefaultValue),
                        Values = enumSetting.Values,
                        GetDisplayValue = enumSetting.GetDisplayName,
                    };
                }
                else if (setting is Contracts.IFlagEnumSetting flagEnumSetting)
                {
                    editorDescription = new MultipleValuesSelectorDescription
                    {
                        Key = flagEnumSetting.Key,
                        Label = flagEnumSetting.Label,
                        Description = flagEnumSetting.Description,
                        DefaultValues = flagEnumSetting.DefaultValues,
                        Values = flagEnumSetting.Values,
                        GetDisplayValue = flagEnumSetting.GetDisplayName,
                    };
                }
            }

            // Reached for non-enum types, and also for an enum-typed plain Setting<T>, which is
            // neither kind of selector.
            if (editorDescription == null)
            {
                var descriptionType = typeof(SingleValueEditorDescription<>).MakeGenericType(settingType);
                editorDescription = Activator.CreateInstance(descriptionType) as SettingDescriptionBase;
                // Properties missing from the built type are skipped through the null-conditional
                // call.
                descriptionType.GetProperty(nameof(SingleValueEditorDescription<string>.Key))?.SetValue(editorDescription, setting.Key);
                descriptionType.GetProperty(nameof(SingleValueEditorDescription<string>.Label))?.SetValue(editorDescription, setting.Label);
                descriptionType.GetProperty(nameof(SingleValueEditorDescription<string>.DefaultValue))?.SetValue(editorDescription, setting.DefaultValue);
                descriptionType.GetProperty(nameof(SingleValueEditorDescription<string>.Description))?.SetValue(editorDescription, setting.Description);
            }

            // Runs on every path, after the description is fully built.
            editorDescription.SetExtendedProperties(setting, availableProps);
            return editorDescription;
        }

        public static SettingsSection ToSettingsSection(this IProjectSettingsSection section)
        {
            // Only the header fields are copied; PublishProjectSettings adds the section's
            // settings separately.
            return new SettingsSection
            {
                Key = section.Key,
                Title = section.Title,
                Description = section.Description,
                IsExpanded = section.IsExpanded,
            };
        }

        private static void SetExtendedProperties(this SettingDescriptionBase settingDescription, ISetting setting, SettingAvailableProperties availableProps)
        {
            // Without this flag, the description keeps its own IsDesignTime value.
            if (availableProps.HasFlag(SettingAvailableProperties.IsDesignTime))
            {
                settingDescription.SetIsDesignTime(setting);
            }
        }

        private static void SetIsDesignTime(this SettingDescriptionBase settingDescription, ISetting setting)
        {
            settingDescription.IsDesignTime = setting.IsDesignTime;
        }
    }
}
