namespace UiPath.Studio.Plugin.Workflow.Shared.FileTemplates.Services.Interfaces
{
    /// <summary>
    /// The project's workflow file templates (workflows kept in the project's file templates folder
    /// that new files are made from).
    /// </summary>
    public interface IFileTemplatesService
    {
        /// <summary>The folder that holds the project's file templates.</summary>
        string FileTemplatesFolder { get; }

        /// <summary>
        /// Whether the path lies inside the file templates folder; with
        /// <paramref name="checkProjectStructure"/>, only the project's own templates folder counts.
        /// </summary>
        bool IsInsideFileTemplatesFolder(string path, bool checkProjectStructure);
    }
}
