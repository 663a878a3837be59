/*
 * A workflow designer drop behavior that reports every drop to the object browser workflow service
 * as the end of an object drag, without looking at the drag arguments; DesignerMonitorDispatcher
 * registers it under the drop-behavior key.
 */
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;
using System.Windows;

namespace UiPath.Studio.ObjectBrowser.ProjectReferences.Services
{
    public class ObjectEndDragBehavior : WorkflowDesigner_DropBehavior
    {
        private readonly IObjectBrowserWorkflowService _objectBrowserShellService;

        public ObjectEndDragBehavior(IObjectBrowserWorkflowService objectBrowserShellService)
        {
            _objectBrowserShellService = objectBrowserShellService;
        }

        public override void Execute(IDesignerOwner designerOwner, DragEventArgs args)
        {
            _objectBrowserShellService.TriggerEndObjectDrag();
        }
    }
}
