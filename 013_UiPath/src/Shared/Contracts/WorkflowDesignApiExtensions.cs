/*
 * Publishes a package's project settings to Studio: one category per call, one editor section per
 * internal section and one editor per setting. Design-time flags are copied only when Studio
 * reports the SettingsV3 feature.
 */
using System.Collections.Generic;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Settings;

namespace UiPath.Shared.Contracts
{
    internal static class WorkflowDesignApiExtensions
    {
        public static void PublishProjectSettings(
            this IWorkflowDesignApi api, string packageKey, string label, string description, IEnumerable<IProjectSettingsSection> sections)
        {
            var settingsService = api.Settings;
            var availableProps = GetAvailableProperties(api);
            var settingsCategory = new SettingsCategory
            {
                Description = description,
                Header = label,
            };

            settingsCategory.Key = packageKey;

            foreach (var section in sections)
            {
                var editorSection = section.ToSettingsSection();
                // Sections and their settings are attached to the category first, and the category
                // itself is registered last.
                settingsService.AddSection(settingsCategory, editorSection);
                foreach (var setting in section.Settings)
                {
                    // Availability is computed once and reused for every setting.
                    settingsService.AddSetting(editorSection, setting.ToEditor(availableProps));
                }
            }

            settingsService.AddCategory(settingsCategory);
        }

        public static SettingAvailableProperties GetAvailableProperties(IWorkflowDesignApi api)
        {
            var result = SettingAvailableProperties.None;
            // Without this feature the result stays None, so ToEditor leaves IsDesignTime unset on
            // every description.
            if (api.HasFeature("SettingsV3"))
            {
                result |= SettingAvailableProperties.IsDesignTime;
                result |= SettingAvailableProperties.RequiresPackageReload;
            }

            return result;
        }
    }
}
