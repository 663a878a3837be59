namespace UiPath.ResourceBuilder.Config.Projects;

/// <summary>
/// Async source of the default configurations, keyed by project type in the same way as the
/// reader's GetAll.
/// </summary>
public interface IProjectConfigurationService
{
    /// <summary>
    /// Gets the default project configuration.
    /// </summary>
    /// <param name="cancellationToken">The cancellation token.</param>
    /// <returns>Dictionary of project type to configuration.</returns>
    Task<Dictionary<string, ProjectConfiguration>> GetDefaultConfigurationAsync(CancellationToken cancellationToken);
}
