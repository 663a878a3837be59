using System.Collections.Generic;
using UiPath.Studio.App.Desktop.Settings;

namespace UiPath.Studio.Plugin.Workflow.Project.Settings.Interfaces;

/// <summary>
/// The workflow project settings pages, registered with the project service as its settings page
/// provider (GetPages gives null when no project is open), and the setting keys they register.
/// </summary>
public interface IWorkflowProjectSettingsPageProviderProxy : IProjectSettingsPageProvider
{
    IReadOnlyCollection<string> RegisteredSettingKeys { get; }
}
