namespace UiPath.Studio.Orchestrator.Common.Models
{
    /// <summary>
    /// A resource of the server shown in the resources tree.
    /// </summary>
    public interface IResource
    {
        string Name { get; }

        string Description { get; }

        /// <summary>The path of the folder that holds the resource (a folder's own path for a folder).</summary>
        string FolderPath { get; }
    }
}
