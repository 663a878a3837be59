using UiPath.Studio.Contracts.Interfaces;

namespace UiPath.Studio.ObjectBrowser.ProjectReferences.Models.Interfaces
{
    /// <summary>
    /// A node of the project references tree (project, folder, workflow, activity, object reference, content).
    /// The tree shows the model's ToString().
    /// </summary>
    public interface IProjectReferenceModel : ITreeModel<IProjectReferenceModel>
    {
        string Name { get; }
    }
}
