/*
 * Declares a service that gets bound to a workflow designer through Initialize.
 */
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Debugger.HotReload.Services;

internal interface IWokflowDesignerRuntimeEditService
{
    void Initialize(IWorkflowDesigner designer);
}
