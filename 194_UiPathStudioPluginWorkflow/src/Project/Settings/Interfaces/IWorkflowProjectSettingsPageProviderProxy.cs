using System.Collections.Generic;
using UiPath.Studio.App.Desktop.Settings;

namespace UiPath.Studio.Plugin.Workflow.Project.Settings.Interfaces;

/// <summary>
/// The workflow project settings pages, as the project-open behaviour applies them, and the
/// setting keys they register.
/// </summary>
public interface IWorkflowProjectSettingsPageProviderProxy
{
    /// <summary>
    /// Null when no project is open.
    /// </summary>
    IReadOnlyCollection<ISettingsPageViewModel> GetPages();
    IReadOnlyCollection<string> RegisteredSettingKeys { get; }
}
