/*
 * A marshal-by-reference service that reads a workflow file's arguments through
 * WorkflowContentExtractor.
 */
using System.Collections.Generic;
using System.Linq;
using UiPath.Project;
using UiPath.Studio.Plugin.Workflow.Services;
using UiPath.Studio.Plugin.Workflow.Shared.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Utilities;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services
{
    public class UtilitiesInWorkflowAppDomain : MarshalByRefServiceBase, IUtilitiesInWorkflowAppDomain
    {
        public IEnumerable<WorkflowArgumentInfo> GetWorkflowArguments(string filename)
        {
            // ToArray makes the extraction run during this call and return a materialized array,
            // rather than a lazy sequence that would run only when the caller enumerates it.
            return WorkflowContentExtractor.GetWorkflowArgumentsFast(filename).ToArray();
        }
    }
}
