using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Shared.FileTemplates.Models;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces
{
    /// <summary>
    /// The execution templates that the project's metadata assigns to its workflows.
    /// </summary>
    public interface IExecutionTemplateMetadataService
    {
        /// <summary>The workflows whose execution template is a file of the project, with that file's path.</summary>
        IEnumerable<(string filePath, string templatePath)> GetWorkflowsWithLocalExecutionTemplate();

        Task SetExecutionTemplateForWorkflows(IReadOnlyCollection<(string filePath, ExecutionTemplateModel template)> workflowTemplates);
    }
}
