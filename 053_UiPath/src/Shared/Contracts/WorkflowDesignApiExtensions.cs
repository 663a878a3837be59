/*
 * Registers a package's project settings with the Studio settings service. It creates one
 * category, adds each given section under it, and adds each section's settings as editors.
 */
using System.Collections.Generic;
using UiPath.Studio.Activities.Api;
using UiPath.Studio.Activities.Api.Settings;

// ReSharper disable once CheckNamespace
namespace UiPath.Shared.Contracts
{
    internal static class WorkflowDesignApiExtensions
    {
        public static void PublishProjectSettings(this IWorkflowDesignApi api, string packageKey, string label, string description, IEnumerable<IProjectSettingsSection> sections)
          {
              var service = api.Settings;
              var category = new SettingsCategory
              {
                  Header = label,
                  Key = packageKey,
                  Description = description,
              };

              // Each section is added to the category before its settings are added to that
              // section.
              foreach (var section in sections)
              {
                  var sectionService = section.ToSettingsSection();
                  service.AddSection(category, sectionService);

                  foreach (var setting in section.Settings)
                  {
                      service.AddSetting(sectionService, setting.ToEditor());
                  }
              }
              // The category itself is added last, after all its sections and settings.
              service.AddCategory(category);
          }
    }
}
