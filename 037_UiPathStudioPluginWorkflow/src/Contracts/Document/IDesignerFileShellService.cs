using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Contracts.Document
{
    /// <summary>
    /// The shell process's side of the designer file service: makes new workflow files for the
    /// document factories, which run in the shell.
    /// </summary>
    public interface IDesignerFileShellService
    {
        /// <summary>
        /// Creates a new workflow file from the given XAML, or opens the file if it already exists.
        /// </summary>
        /// <param name="fileName">Document full path.</param>
        /// <param name="workflowName">Document name.</param>
        /// <param name="xamlContent">Document xaml content.</param>
        /// <param name="setClassName">Set the x:Class attribute when regenerating a XAML document.</param>
        /// <returns>False when the file could not be made.</returns>
        Task<bool> CreateNew(string fileName, string workflowName, string xamlContent, bool setClassName = true);
    }
}
