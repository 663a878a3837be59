using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Config.Projects;

/// <summary>
/// Reads the project types known to this library, keyed by project type name.
/// </summary>
public interface IProjectConfigurationReader
{
    /// <summary>
    /// Gets all available project configurations.
    /// </summary>
    /// <returns>Dictionary of project type to configuration.</returns>
    Dictionary<string, ProjectConfiguration> GetAll();

    /// <summary>
    /// Gets template resources for a specific project type.
    /// </summary>
    /// <param name="projectType">The project type (e.g., "webapp", "process").</param>
    /// <param name="fallbackToProcess">If true and projectType not found, falls back to "process".</param>
    /// <returns>Collection of template resource identifiers.</returns>
    IEnumerable<ResourceIdentifier> GetTemplateResourcesByType(
        string projectType,
        bool fallbackToProcess);
}
