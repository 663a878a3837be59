/*
 * Takes the reader's project-type map and fills each entry's SupportedResources with descriptors
 * built for that type and the current UI culture. It returns the same map.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;
using UiPath.ResourceBuilder.Models;

namespace UiPath.ResourceBuilder.Config.Projects;

public class ProjectConfigurationService : IProjectConfigurationService
{
    private readonly IProjectConfigurationReader _projectConfigurationReader;
    private readonly IProjectResourcesDescriptorFactory _projectResourcesDescriptorFactory;

    public ProjectConfigurationService(IProjectConfigurationReader projectConfigurationReader, IProjectResourcesDescriptorFactory projectResourcesDescriptorFactory)
    {
        _projectConfigurationReader = projectConfigurationReader;
        _projectResourcesDescriptorFactory = projectResourcesDescriptorFactory;
    }

    public async Task<Dictionary<string, ProjectConfiguration>> GetDefaultConfigurationAsync(CancellationToken cancellationToken)
    {
        // The dictionary is changed in place, not copied. With the embedded reader, its cached
        // configurations keep the descriptors from the latest call, and every caller sees them.
        var projectsConfiguration = _projectConfigurationReader.GetAll();

        // Display names follow the current thread's UI culture name, for example "en-US".
        var language = CultureInfo.CurrentUICulture.Name;
        
        // Awaits the factory one project type at a time. Replacing a property on a value does not
        // change the dictionary itself, so iterating while doing so is allowed.
        foreach (var (projectType, projectConfiguration) in projectsConfiguration)
        {
            var supportedResources = await _projectResourcesDescriptorFactory.CreateAsync(projectType, language, cancellationToken);

            // The factory returns an unevaluated Select. Descriptors are rebuilt each time
            // SupportedResources is enumerated, and errors surface at that point.
            projectConfiguration.SupportedResources = supportedResources;
        }

        return projectsConfiguration;
    }
}
