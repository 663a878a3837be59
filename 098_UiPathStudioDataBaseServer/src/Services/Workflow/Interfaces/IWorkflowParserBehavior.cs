/*
 * Defines how a parser writes identifiers onto workflow models. The alias makes Activity refer to
 * the model namespace, so the workflow activity type is written out in full.
 */
using System.Activities;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow;
using Activity = UiPath.Studio.DataBaseServer.Shared.Models.Workflow.Activity;

namespace UiPath.Studio.DataBaseServer.Services.Workflow.Interfaces;
public interface IWorkflowParserBehavior
{
    void UpdateId(object sourceWorkflowElement, Activity.Interfaces.IWorkflowElementInternal model);
    void UpdateActivityId(System.Activities.Activity sourceWorkflowElement, ActivityModel model, bool useWorkflowViewState = false);
}
