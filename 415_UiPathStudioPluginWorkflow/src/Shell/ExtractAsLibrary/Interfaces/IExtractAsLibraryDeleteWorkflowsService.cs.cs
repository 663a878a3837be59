/*
 * Deletes the workflows replaced by the library, skipping those listed in the ignored set.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UiPath.Studio.Plugin.Workflow.Shell.ExtractAsLibrary.Interfaces
{
    internal interface IExtractAsLibraryDeleteWorkflowsService
    {
        Task DeleteReplacedWorkflows(ISet<string> ignoredWorkflows);
    }
}
