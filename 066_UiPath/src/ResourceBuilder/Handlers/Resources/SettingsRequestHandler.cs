/*
 * Answers a settings request with a one-entry dictionary. The dictionary holds the default project
 * configuration from the configuration service. Nothing in the request itself is read.
 */
using UiPath.ResourceBuilder.Config.Projects;
using UiPath.ResourceBuilder.Models.Request;
using UiPath.Solutions.Core.Abstractions.Mediator;

namespace UiPath.ResourceBuilder.Handlers.Resources
{
    /// <summary>
    /// Request handler for <see cref="SettingsRequest"/>.
    /// </summary>
    /// <param name="projectConfigurationService">The project configuration service.</param>
    public class SettingsRequestHandler(IProjectConfigurationService projectConfigurationService) : IRequestHandler<SettingsRequest, Dictionary<string, object?>>
    {
        private readonly IProjectConfigurationService _projectConfigurationService = projectConfigurationService;
        /// <summary>
        /// Dictionary key under which callers find the project configuration.
        /// </summary>
        private const string ProjectsConfiguration = "projectsConfiguration";

        /// <inheritdoc/>
        public async Task<Dictionary<string, object?>> HandleAsync(SettingsRequest request, CancellationToken cancellationToken = default)
        {
            // The awaited value is stored as is, so a null configuration yields an entry with a
            // null value rather than a missing key.
            var configuration = await _projectConfigurationService.GetDefaultConfigurationAsync(cancellationToken);
            return new Dictionary<string, object?>
            {
                { ProjectsConfiguration, configuration }
            };
        }
    }
}
