/*
 * Copies an identifier from a .NET Framework workflow object onto a workflow model. UpdateId uses
 * reflection to find a property named "Id" on the object's type and reads it from the instance.
 * UpdateActivityId takes the id either from the workflow view state IdRef or from the "Id"
 * property expression already on the model.
 */
using System.ComponentModel;
using System.Linq;
using System.Activities;
using System.Activities.Presentation.ViewState;

using UiPath.Studio.Analyzer.Models;
using UiPath.Studio.DataBaseServer.Services.Workflow.Interfaces;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow;
using UiPath.Studio.DataBaseServer.Shared.Models.Workflow.Activity.Interfaces;

namespace UiPath.Studio.DataBaseServer.NetFramework.Workflow;

public class NetFrameworkParserBehavior : IWorkflowParserBehavior
{
    public void UpdateId(object sourceWorkflowElement, IWorkflowElementInternal model)
    {
        // Descriptors come from the runtime type, so an "Id" declared on a derived class is found.
        var properties = TypeDescriptor.GetProperties(sourceWorkflowElement.GetType());

        foreach (PropertyDescriptor property in properties)
        {
            if (property.Name == "Id")
            {
                // Must ToString because Id can be also a VisualBasicValue.
                var idValue = property.GetValue(sourceWorkflowElement)?.ToString();

                // If the Id property holds null, the model id is set to null.
                model.SetId(idValue);
                // The loop stops at the first match. If the type has no "Id" property, the model
                // id is left unchanged.
                break;
            }
        }
    }

    /// <summary>
    /// When the view state is not used and no model property has the display name "Id", the id is
    /// set to null.
    /// </summary>
    public void UpdateActivityId(Activity sourceWorkflowElement, ActivityModel model, bool useWorkflowViewState = false) =>
        model.SetId(useWorkflowViewState ?
            WorkflowViewState.GetIdRef(sourceWorkflowElement) :
            model.Properties.FirstOrDefault(a => a.DisplayName == "Id")?.DefinedExpression);
}
