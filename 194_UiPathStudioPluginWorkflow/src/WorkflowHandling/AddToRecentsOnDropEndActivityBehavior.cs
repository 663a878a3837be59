/*
 * Handles a drop on the workflow designer by passing the dropped activity's identity, either a
 * type id or a type name, to IWorkflowDesigner.RequestAddActivity.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Windows;
using System.Activities.Presentation;
using System.Activities.Presentation.Model;
using System.Activities.Presentation.View;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Toolbox;
using UiPath.Studio.Plugin.Workflow.Search.TypeCache.Models;

namespace UiPath.Studio.Plugin.Workflow.WorkflowHandling
{
    public sealed class AddToRecentsOnDropEndActivityBehavior : WorkflowDesigner_DropBehavior
    {
        public override void Execute(IDesignerOwner designerOwner, DragEventArgs args)
        {
            // Serialization and COM errors raised while reading drag data end the handler
            // silently, and no activity is added.
            try
            {
                var activityDroppedEventArgs = new DroppedActivityEventArgs(null, null);

                // An ActivityModel with no resolved Type but with a type id is added by id only,
                // and the type-name path is then skipped.
                if (args.Data.GetData("RawObjectDragKey") is ActivityModel activityModel && activityModel.Type is null && activityModel.ActivityTypeId is not null)
                {
                    activityDroppedEventArgs.TypeId = activityModel.ActivityTypeId;

                    (designerOwner as IWorkflowDesigner)?.RequestAddActivity(activityDroppedEventArgs);
                    return;
                }

                // Other drags are added by the type name stored under the designer's drag format.
                // A missing or empty name adds nothing, and so does an owner that is not an
                // IWorkflowDesigner.
                var typeName = args.Data.GetData(DragDropHelper.WorkflowItemTypeNameFormat)?.ToString();
                if (!string.IsNullOrEmpty(typeName))
                {
                    activityDroppedEventArgs.ClassName = typeName;
                    (designerOwner as IWorkflowDesigner)?.RequestAddActivity(activityDroppedEventArgs);
                }
            }
            catch (SerializationException)
            {
            }
            catch (COMException)
            {
            }
        }
    }
}
