using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Components.BusinessWorkflow.Models;
using UiPath.Studio.Plugin.Workflow.Contracts.Services;


namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    /// <summary>
    /// Reads and writes workspace files and options tied to workflows.
    /// </summary>
    public interface IWorkspaceService
    {
        /// <summary>
        /// Get workspace's main language
        /// </summary>
        /// <returns>The main language key from the workspace</returns>
        string GetWorkspaceLanguage();

        /// <summary>
        /// Mimics a click on the existing workspace file.
        /// </summary>
        void OpenWorkspaceFile(string workflowId);

        /// <summary>
        /// Get's the options for a workflow. If the options are not saved for the specified workflow
        /// the function will return options with only the TransposedOrientation set to false.
        /// </summary>
        BusinessWorkbookOptions GetWorkspaceOptions(string workflowId);

        /// <summary>
        /// Get the variables declared in the scope of the workspace file as string spans
        /// </summary>
        IEnumerable<string> GetRootVariables(string workflowId);

        /// <summary>
        /// Update workspace options
        /// </summary>
        /// <param name="workflowId">The identifier of the file</param>
        /// <param name="options">Workbook options to be applied</param>
        void UpdateWorkspaceOptions(string workflowId, BusinessWorkbookOptions options);

        /// <summary>
        /// Check for an existing empty .workspace file. If missing, creates one.
        /// </summary>
        Task<bool> AddDefaultWorkspaceAsync();

        /// <summary>
        /// Checks which variable needs to be declared in the root scope in order for the workflow to work as inteded.
        /// </summary>
        void AddWorkspaceVariablesToWorkflowFile(string workflowFilePath, BusinessWorkbookOptions options);
    }
}
