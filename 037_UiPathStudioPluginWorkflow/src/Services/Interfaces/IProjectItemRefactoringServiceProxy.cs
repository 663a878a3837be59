using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    public interface IProjectItemRefactoringServiceProxy
    {
        /// <summary>
        /// Indicates if this workflow supports Invoke activity or not.
        /// </summary>
        bool HasInvokeWorkflowSupport { get; }

        /// <summary>
        /// Rewrites file references in the designer according to a map from old relative paths to
        /// new relative paths.
        /// </summary>
        void RemapFileReferencesInDesigner(string workflowId, Dictionary<string, string> changedRelativePaths);

        /// <summary>
        /// Search for all write lines in the provided designer id and replaces them with invoke workflow activity (UnitTesting template)
        /// </summary>
        /// <param name="workflowId">The designer id.</param>
        /// <param name="invokedWorkflowPath">The path of the workflow to invoke.</param>
        /// <returns>True if there are write line activities to replace, false otherwise.</returns>
        bool ReplaceWriteLinesWithInvoke(string workflowId, string invokedWorkflowPath);
    }
}
