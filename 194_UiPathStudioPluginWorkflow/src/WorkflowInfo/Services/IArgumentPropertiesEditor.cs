/*
 * Extends the variable properties editor for arguments. It binds to a designer asynchronously,
 * replaces the argument list, renames an argument, and saves, optionally under a given workflow
 * file name.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using UiPath.StudioCommon.ActivitiesMetadata;

namespace UiPath.Studio.Plugin.Workflow.WorkflowInfo.Services
{
    public interface IArgumentPropertiesEditor : IVariablePropertiesEditor
    {
        Task SetDesigner(IWorkflowDesigner designer);
        void UpdateArguments(List<ArgumentInformation> arguments);

        void UpdateArgumentName(string oldName, string newName);
		
        Task Save(string workflowFileName = null);
    }
}
