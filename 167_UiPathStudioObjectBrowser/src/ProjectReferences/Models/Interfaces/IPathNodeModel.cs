namespace UiPath.Studio.ObjectBrowser.ProjectReferences.Models.Interfaces
{
    /// <summary>
    /// A folder or workflow of the project references tree, with the validity of the object references under it.
    /// </summary>
    public interface IPathNodeModel : IProjectReferenceModel
    {
        string Path { get; }

        /// <summary>Null when no child is valid.</summary>
        PathNodeStatus? Status { get; }
    }
}
