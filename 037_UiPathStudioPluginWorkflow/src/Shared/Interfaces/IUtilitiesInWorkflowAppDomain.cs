// ReSharper disable InconsistentNaming
using System.Collections.Generic;
using UiPath.Project;

namespace UiPath.Studio.Plugin.Workflow.Shared.Interfaces
{
    public interface IUtilitiesInWorkflowAppDomain
    {
        /// <summary>
        /// Returns argument information for the workflow stored in the given file name.
        /// </summary>
        IEnumerable<WorkflowArgumentInfo> GetWorkflowArguments(string filename);
    }
}
