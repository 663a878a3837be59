using System.Collections.Generic;
using System.Threading.Tasks;
using WorkflowArgumentInfo = UiPath.Project.WorkflowArgumentInfo;

namespace UiPath.Studio.Plugin.Workflow.Shared.Utilities
{
    /// <summary>
    /// Reads run in the project process: the arguments of a workflow file or of a coded workflow.
    /// </summary>
    public interface IUtilitiesInProjectProcess
    {
        /// <summary>The fast read loads only the workflow's argument declarations.</summary>
        Task<IReadOnlyCollection<WorkflowArgumentInfo>> GetWorkflowArguments(string filename, bool useFastRead = true);

        Task<IReadOnlyCollection<WorkflowArgumentInfo>> GetArgumentsFromCodeDocument(string codeDocumentPath);
    }
}
