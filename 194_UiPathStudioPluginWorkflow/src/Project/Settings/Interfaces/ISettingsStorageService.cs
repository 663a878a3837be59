using System.Threading.Tasks;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.Project.Settings.Interfaces;

/// <summary>
/// Holds the project's workflow settings per configuration: loaded from the project directory
/// before the domain loads, saved back to it after the pages are applied.
/// </summary>
public interface ISettingsStorageService
{
    Task Load(string projectDirectory);
    Task Save(string projectDirectory);
    /// <summary>
    /// Null when the key has no value in that configuration.
    /// </summary>
    object GetValue(string key, ProjectConfiguration configuration);
}
