/*
 * Copies a workflow element's view-state IdRef onto its parsed model, and for activities also
 * writes that id into the model's "Id" property expression.
 */
using System.Activities;
using System.Activities.Presentation.Common.Wrappers;
using System.Activities.Presentation.ViewState;
using System.Linq;
using UiPath.Studio.DataBaseServer.Services.Workflow.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow.Activity.Interfaces;

namespace UiPath.Studio.DataBaseServer.Shared.NetCore.Parser
{
    public class NetCoreParserBehavior :
        IWorkflowParserBehavior
    {
        public void UpdateId(object sourceWorkflowElement, IWorkflowElementInternal model)
        {
            // A wrapped element is replaced by its unwrapped object, so the IdRef is read from
            // that object rather than from the wrapper.
            var w = sourceWorkflowElement as IDesignWrapper;
            if (w != null)
            {
                sourceWorkflowElement = w.Unwrap<object>();
            }
            var id = WorkflowViewState.GetIdRef(sourceWorkflowElement);
            model.SetId(id);
        }

        public void UpdateActivityId(Activity sourceWorkflowElement, ActivityModel model, bool useWorkflowViewState = false)
        {
            UpdateId(sourceWorkflowElement, model);

            // Only the first property displayed as "Id" is used; if it is missing or not a
            // MemberModel, nothing is written.
            var idProperty = model.Properties.FirstOrDefault(a => a.DisplayName == "Id") as MemberModel;
            if (idProperty != null)
            {
                // UpdateId has already run, so model.Id holds the IdRef here.
                idProperty.DefinedExpression = model.Id;
            }
        }
    }
}
