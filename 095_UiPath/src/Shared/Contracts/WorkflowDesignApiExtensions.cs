/*
 * Publishes project settings to Studio under one package category. Each section is converted and
 * attached to that category, then its settings are converted to editors and attached to the
 * section.
 */
using System.Collections.Generic;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Settings;

namespace UiPath.Shared.Contracts
{
    internal static class WorkflowDesignApiExtensions
    {
        public static void PublishProjectSettings(this IWorkflowDesignApi api, string packageKey, string label, string description, IEnumerable<IProjectSettingsSection> sections)
        {
            var settingsService = api.Settings;

            // All sections share this single parent category built from the package key, label and
            // description.
            var parentCategory = new SettingsCategory { Key = packageKey, Header = label, Description = description };

            foreach (var section in sections)
            {
                var sectionEl = section.ToSettingsSection();
                settingsService.AddSection(parentCategory, sectionEl);

                foreach (var setting in section.Settings)
                {
                    settingsService.AddSetting(sectionEl, setting.ToEditor());
                }
            }

            // The category is registered only after every section and setting has been attached to
            // it.
            settingsService.AddCategory(parentCategory);
        }
    }
}
