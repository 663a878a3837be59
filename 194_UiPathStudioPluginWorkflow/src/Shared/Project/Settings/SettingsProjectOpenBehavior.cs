/*
 * Keeps project settings files complete when a project opens. Before the domain loads, stored
 * settings are read from the project directory. After it loads, if any registered setting key
 * lacks a value in any project configuration, every settings page is applied and the storage is
 * saved back to the project directory. Failures during apply or save are traced and swallowed, so
 * opening the project carries on.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using UiPath.Activities.Api.Workflow.Interfaces;
using UiPath.Project;
using UiPath.Shared;
using UiPath.Studio.App.Desktop.Settings;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Project.Settings.Interfaces;
using UiPath.Studio.Shared.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Shared.Project.Settings
{
    public class SettingsProjectOpenBehavior : ISettingsProjectOpenBehavior
    {
        private readonly IWorkflowProjectSettingsPageProviderProxy _pageProvider;
        private readonly ISettingsStorageService _settingsStorageService;

        public SettingsProjectOpenBehavior(ISettingsStorageService settingsStorageService, IWorkflowProjectSettingsPageProviderProxy pageProvider)
        {
            _settingsStorageService = settingsStorageService;
            _pageProvider = pageProvider;
        }

        public async Task ExecuteAfterDomainLoad(IProject project)
        {
            if (!ShouldUpdateSettingsFiles())
            {
                return;
            }

            var settingsPages = _pageProvider.GetPages();

            // A null page list means no project is open; the error is traced and nothing is
            // applied or saved.
            if (settingsPages is null)
            {
                Trace.TraceError($"Attempted to retrieve workflow settings pages without an opened project");
                return;
            }

            try
            {
                foreach (var page in settingsPages)
                {
                    // Apply runs all validations and will fail if any depedency is not available (depending on the setting).
                    await page.Apply();
                }

                // Saved only after every page applied without throwing. An exception from any page
                // skips the save.
                await _settingsStorageService.Save(project.Directory);
            }
            catch (Exception ex)
            {
                ex.Trace(nameof(SettingsProjectOpenBehavior));
            }
        }

        public async Task ExecuteBeforeDomainLoad(IProject project) =>
            await _settingsStorageService.Load(project.Directory);

        /// <summary>
        /// Checks every project configuration against every registered key and returns true at the
        /// first missing value. With no keys registered it returns false, and no update runs.
        /// </summary>
        private bool ShouldUpdateSettingsFiles()
        {
            foreach (var configuration in EnumUtils.EnumerateValues<ProjectConfiguration>())
            {
                foreach (var key in _pageProvider.RegisteredSettingKeys)
                {
                    var value = _settingsStorageService.GetValue(key, configuration);
                    if (value is null)
                    {
                        return true;
                    }
                }
            }

            return false;
        }
    }
}
