/*
 * Adds output parameters that an activity model is missing, using proposed out variables keyed by
 * the activity's IdRef view-state id. Each missing property is bound to an expression that names
 * the variable, and the variable's name and type are recorded in the serializer context's new
 * variables. The work is synchronous and ends in a completed task.
 */
using System.Activities;
using System.Activities.Presentation.ViewState;
using UiPath.LanguageModel.Workflow.Interfaces;
using UiPath.LanguageModel.Workflow.Models;

namespace UiPath.LanguageModel.Workflow.Configurators;

internal class ProposedOutArgumentsVariablesVisitor : IActivityModelVisitor
{
    IDictionary<string, IList<ProposedOutVariable>> _activitiesWithProposedOutVars;
    public ProposedOutArgumentsVariablesVisitor(IDictionary<string, IList<ProposedOutVariable>> activitiesWithProposedOutVars) => _activitiesWithProposedOutVars = activitiesWithProposedOutVars;

    public Task VisitAsync(Activity activity, ActivityModel activityModel, LMYamlSerializerContext context, LMYamlModel model = null)
    {
        var id = WorkflowViewState.GetIdRef(activity);

        // An activity with no IdRef, or with no entry in the dictionary, is left unchanged.
        if (!string.IsNullOrEmpty(id) && _activitiesWithProposedOutVars.TryGetValue(id, out var proposedVariables))
        {
            // Parameters the model already has keep their current values.
            foreach (var variable in proposedVariables.Where(v => !activityModel.Params.Any(p => p.Key == v.PropertyName)))
            {
                // TryAdd keeps the first type seen when two proposals share a name.
                context.NewVariables.TryAdd(variable.Name, variable.Type);

                activityModel.Params[variable.PropertyName] = new ExpressionModel { Value = variable.Name };
            }
        }

        return Task.CompletedTask;
    }
}
