using UiPath.Studio.Plugin.Workflow;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Workflow.ProjectActivities.Processor.Models;

/// <summary>
/// Resources of the activities.
/// </summary>
public sealed class ActivitiesResources
{
    /// <summary>
    /// Translations is left unset here and may stay null until a factory assigns it.
    /// </summary>
    public ActivitiesResources(IAssemblyInfo viewModelsAssembly)
    {
        ViewModelsAssembly = viewModelsAssembly;
    }

    /// <summary>
    /// Translations from the <see cref="ViewModelsAssembly"/>.
    /// </summary>
    public IResourceManager? Translations { get; set; }

    /// <summary>
    /// All resources are from this assembly.
    /// </summary>
    public IAssemblyInfo ViewModelsAssembly { get; }
}
