/*
 * Template resources and supported resource descriptors for one project type. Both start as empty
 * arrays, so JSON that omits them yields empty sequences rather than null.
 */
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Config.Projects;

public class ProjectConfiguration
{
    public IEnumerable<ResourceIdentifier> TemplateResources { get; set; } = Array.Empty<ResourceIdentifier>();
    public IEnumerable<ProjectResourceDescriptor> SupportedResources { get; set; } = Array.Empty<ProjectResourceDescriptor>();
}
