namespace UiPath.Core.Workflow
{
    using System.Activities;

    /// <summary>
    /// Defines a way to load workflows
    /// </summary>
    public interface IWorkflowReader
    {
        /// <summary>
        /// Loads a workflow from the specified path
        /// </summary>
        /// <param name="workflowFile">Path to the file containing the workflow</param>
        Activity Load(string workflowFile);
    }
}
