using System.Windows;
using UiPath.Studio.Plugin.Workflow.WorkflowHandling;

namespace UiPath.Studio.Plugin.Workflow.Shared.WorkflowHandling
{
    public static class DesignerOwnerDragDropExtensions
    {
        /// <summary>Runs the drop behaviors of the owner's designer; an owner that is no workflow designer has none.</summary>
        public static void ExecuteDropBehaviors(this IDesignerOwner designerOwner, DragEventArgs args)
            => (designerOwner as DesignerWrapper)?.ExecuteDropBehaviors(args);

        /// <summary>Runs the drag-enter behaviors of the owner's designer; an owner that is no workflow designer has none.</summary>
        public static void ExecuteDragBehaviors(this IDesignerOwner designerOwner, DragEventArgs args)
            => (designerOwner as DesignerWrapper)?.ExecuteDragBehaviors(args);
    }
}
