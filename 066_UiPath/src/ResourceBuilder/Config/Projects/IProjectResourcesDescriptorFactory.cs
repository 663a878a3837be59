namespace UiPath.ResourceBuilder.Config.Projects;

/// <summary>
/// Factory for creating project resource descriptors.
/// </summary>
public interface IProjectResourcesDescriptorFactory
{
    /// <summary>
    /// Creates project resource descriptors for the specified project type and language.
    /// </summary>
    Task<IEnumerable<ProjectResourceDescriptor>> CreateAsync(string projectType, string language, CancellationToken cancellationToken);
}
