using UiPath.Studio.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Presentation.SolutionResource;

/// <summary>A node of the solution resources search tree: a folder, a resource or the solution's root.</summary>
public interface IResourceSearchModel : ITreeModel<IResourceSearchModel>
{
    string Name { get; }

    IResourceSearchModel Parent { get; }
}
